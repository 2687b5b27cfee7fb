/*
 * Holds an ordered list of Def entries and finds them by ID or name with linear scans; a miss
 * gives null, -1 or "???". AddDef appends an entry as given, while AddUniqueDef first sets an ID
 * that no current entry uses. Load and Save are virtual and here only return false. The filename
 * constructor calls Reset first so the list exists during Load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Generic list for data definitions ( a list of name / number pairs mostly)
public class DefList
{
    protected List< Def > m_defs;
    private int m_uniqueId;

    public DefList()
    {
        Reset();
    }

    public DefList( string filename )
    {
        Reset();
        Load( filename );
    }

    // first unused guid
    protected int UniqueId
    {
        set
        {
            m_uniqueId = value;
        }
        get
        {
            return m_uniqueId;
        }
    }

    public List<Def> Deflist
    {
        set
        {
        }
        get
        {
            return m_defs;
        }
    }

    public void Reset()
    {
        // Swaps in a new list rather than clearing the old one, so a list taken earlier from
        // Deflist keeps its old entries.
        m_defs = new List<Def>();
    }

    public int Count
    {
        set
        {
        }
        get
        {
            return m_defs.Count;
        }
    }

    public override string ToString()
    {
        string result = string.Empty;
        foreach ( Def defEntry in m_defs )
        {
            result += defEntry.ID + " " + defEntry.Name + "\n";
        }
        return result;
    }

    public bool IdExists( int id )
    {
        return m_defs.FindIndex( delegate( Def x ) { return x.ID == id; } ) != -1 ? true : false;
    }

    public int FindIndexById( int id )
    {
        return m_defs.FindIndex( delegate( Def x ) { return x.ID == id; } );
    }

    private int GetUniqueId()
    {
        // Starts at the absolute value of a new Guid's hash and counts up until IdExists finds no
        // match, each try costing one more scan. The result also stays in m_uniqueId.
        m_uniqueId = Mathf.Abs( System.Guid.NewGuid().GetHashCode() );
        while ( IdExists( m_uniqueId ) )
        {
            m_uniqueId++;
        }
        return m_uniqueId;
    }

    public void AddUniqueDef( Def def )
    {
        def.ID = GetUniqueId();
        AddDef( def );
    }

    public void AddDef( Def def )
    {
        m_defs.Add( def );
    }

    public string GetNameByID( int id )
    {
        Def def = m_defs.Find( delegate( Def x ) { return x.ID == id; } );
        if (def != null)
            return def.Name;
        else
        {
            return "???";
        }
    }

    public Def FindByID( int id )
    {
        return m_defs.Find( delegate( Def x ) { return x.ID == id; } );
    }

    public Def FindByName( string name )
    {
        return m_defs.Find( delegate( Def x ) { return x.Name.CompareTo( name ) == 0; } );
    }

    // Return the index of a definition, which can be used as a ui popup selector
    public int FindNameIndexByID( int id, out string[] names )
    {
        // names is filled before any check, so the caller gets the popup labels even when -1 comes
        // back.
        ToStringArrayByName( out names );

        if( id == -1 )
            return id;

        Def def = FindByID( id );
        // The entry is matched by name, so when names repeat, the index of the first entry with
        // that name is returned.
        if( def != null )
            return Array.IndexOf( names, def.Name );

        // Old data is no longer in list
        return -1;
    }

    public void ToStringArrayByName( out string[] names )
    {
        names = new string[m_defs.Count];
        for( int i = 0; i < m_defs.Count; i++ )
        {
            names[i] = m_defs[i].Name;
        }
    }

    public virtual bool Load( string filename )
    {
        return false;
    }

    public virtual bool Save( string filename )
    {
        return false;
    }
}
