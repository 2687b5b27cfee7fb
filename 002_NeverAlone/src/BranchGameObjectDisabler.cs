/*
 * Limits the base disabler's domain to the unmanaged objects found under this object's own
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class BranchGameObjectDisabler : GameObjectDisabler
{
    protected override Transform[] FindAllObjectsInDomain()
    {
        var rootChildren = new List<Transform>();
        FindUnmanagedObjectsUnderRoot(transform, rootChildren);
        return rootChildren.ToArray();
    }
}
