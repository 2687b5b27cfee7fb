using System;
using System.Collections.Generic;

using UnityEngine;


namespace NeverAlone
{
/// <summary>
/// Named parent that owns objects of one category. Objects can move between groups of the same
/// category while keeping their world transforms.
/// </summary>
public class ZoneAreaObjectGroup : MonoBehaviour 
{

        public enum Group
        {
                ArtProps = 1,
                ArtFX = 2,
                ArtMisc = 3,
                ArtTerrain = 4,
                
                DesignAI = 10,
                DesignGeo = 11,
                DesignMisc = 12,
                DesginTriggers = 13,
                
                Lighting = 20,
                
                Sound = 30,
        };

        public Group m_group = Group.ArtProps;
        public Group group{ get{ return m_group; } }
        
        /// <summary>
        /// A null fromGroup is looked up from o's nearest group and must match this group's
        /// category. A non-null one is trusted without that check. intermediateParents receives the
        /// parents between o and that group, outermost first.
        /// </summary>
        public bool CanAdoptObject( GameObject o, 
                        ref ZoneAreaObjectGroup fromGroup, 
                        List<Transform> intermediateParents=null,
                        bool logIssuesAsErrors=false )
        {
                if( fromGroup == null )
                {
                        fromGroup = o.GetComponentInParent<ZoneAreaObjectGroup>();
                        if( fromGroup == null )
                        {
                                if( logIssuesAsErrors )
                                {
                                        Debug.LogError( "objects must belong to an object group to enable adoption: "+Utils.FullName(o) );
                                }
                                return false;
                        }
                        
                        if( fromGroup.group != this.group )
                        {
                                if( logIssuesAsErrors )
                                {
                                        Debug.LogError( "objects must belong to the same group to enable adoption: fromGroup="
                                                +fromGroup.group+", toGroup="+this.group+" "+Utils.FullName(o) );
                                }
                                return false;
                        }
                }
                        
                // search to the topmost
                Transform search = o.transform.parent;
                List<Component> components = new List<Component>();
                for( ; search != null; search=search.parent )
                {
                        if( search.transform == fromGroup.transform )
                        {
                                // we found the root we're searching for!
                                return true;
                        }
                        else 
                        {
                                if( intermediateParents != null )
                                        intermediateParents.Insert( 0, search );
                        
                                components.Clear();
                                search.GetComponents( components );
                                // GetComponents always returns the Transform, so a count above 1
                                // means the parent carries other components.
                                if( components.Count > 1 )
                                {
                                        // there are components in between us and the root
                                        // ... need to be more elaborate about ensure that 
                                        // the relationship between parent and child is maintained 
                                        // ... that takes time, so disallow for now ... though 
                                        // could optionally allow it further out ...
                                        if( logIssuesAsErrors )
                                        {
                                                Debug.LogError( "objects must have only empty parents (no components) between themselves and their group to enable adoption"+Utils.FullName(o) );
                                        }
                                        return false;
                                }
                        }
                }
                
                // The walk reached the scene root without meeting fromGroup.
                if( logIssuesAsErrors )
                {
                        Debug.LogError( "objects must belong to an object group to enable adoption: "+Utils.FullName(o) );
                }
                return false;
        }
        
        /// <summary>
        /// Moves o under this group. Each parent chain under the source that has an exact name
        /// match here is reused; the first missing name and everything below it are rebuilt as
        /// empty objects.
        /// </summary>
        public bool TryAdoptObject( GameObject o )
        {
                ZoneAreaObjectGroup fromGroup = null;
                List<Transform> intermediateParents = new List<Transform>();
                if( !CanAdoptObject( o, ref fromGroup, intermediateParents, false ) ) 
                        return false;

                // if the object is a direct child of the source transform, we can just insert it in place
                if( o.transform.parent == fromGroup.transform )
                {
                        o.transform.SetParent( this.transform, true );
                        return true;
                }
                
                // search for the first intermediate child that doesn't exist in the new parent chain
                
                // the following two will always move in lock-step with one another 
                // so the idea is that if we move towards the root with fromGroup when the existing branch check fails,
                // then we can use that to initialize the parent chain with the existing branch 
                Transform curFromBranch = fromGroup.transform;
                Transform existingBranch = this.transform;
                
                // FindChild matches only immediate children by name, so the first of several
                // siblings sharing a name is reused.
                while( intermediateParents.Count > 0 )
                {
                        Transform childXform = intermediateParents[ 0 ];
                        Transform newXform = existingBranch.FindChild( childXform.name );
                        if( newXform == null )
                        {
                                // we need to apply it here and beyond 
                                break;
                        }
                        else
                        {
                                // this branch is equivalent so far apply to the next branch 
                                intermediateParents.RemoveAt( 0 );
                                existingBranch = newXform;
                                // Keeps curFromBranch on the source side at the same depth as
                                // existingBranch, so the rebuild loop below knows where to stop.
                                curFromBranch = childXform;
                        }
                }

                if( intermediateParents.Count == 0 )
                {
                        o.transform.SetParent( existingBranch, true );
                        return true;
                }
                else 
                {
                        // we have to recreate the hierarchy of empty transform objects that 
                        // intermediate parents represent to preserve the relative z-tranform of the object
                        
                        // create a new parent chain for the object 
                        Transform oldParent = o.transform.parent;
                        // The copies take the parents' world position and rotation but unit scale,
                        // so scaled parents are not reproduced.
                        Transform newChild = new GameObject( oldParent.name ).transform;
                        newChild.position = oldParent.position;
                        newChild.rotation = oldParent.rotation;
                        newChild.localScale = Vector3.one;
                        Transform curNewChild = newChild;
                        oldParent = oldParent.parent;
                        while( oldParent != null )
                        {
                                // we've found an equivilent object
                                if( oldParent.transform == curFromBranch )
                                {
                                        // The rebuilt chain hangs under the deepest reused branch,
                                        // and o goes under the copy of its direct parent, keeping
                                        // its world pose.
                                        curNewChild.SetParent( existingBranch );
                                        o.transform.SetParent( newChild );
                                        return true;
                                }
                                
                                // add a new node in the chain and go deeper 
                                Transform t = new GameObject( oldParent.name ).transform;
                                t.position = oldParent.position;
                                t.rotation = oldParent.rotation;
                                t.localScale = Vector3.one;
                                curNewChild.SetParent( t );
                                curNewChild = t;
                                oldParent = oldParent.parent;
                        }
                        
                        // should never arrive here 
                        Debug.LogError( "Somehow failed to recreate parent chain" );
                        UnityEngine.Object.DestroyImmediate( newChild );
                        return false;
                }
        }
        
}

}
