using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Handles the updating of the ability a simple communication between the objects
/// that have abilities, and the abilities themselves.
/// </summary>
public class AbilityController : MonoBehaviour {

    /// <summary>
    /// All the abilities available to the character. 
    /// </summary>
    public List<Ability> abilities;

    // Use this for initialization
    void Start ()
    {
        // The list is rebuilt here, so any abilities assigned in the inspector are replaced.
        abilities = new List<Ability>();

        // Instantiate the spirit ability
        SpiritRevealAbility spirit = new SpiritRevealAbility();

        // Add the spirit ability (Only ability right now!) 
        abilities.Add(spirit);
    }
	
	// Update is called once per frame
	void Update ()
    {
        for (int c = 0; c < abilities.Count; c++)
        {
            // Every ability is ticked each frame with this object as the user, including ones that
            // are not active.
            abilities[c].Update(transform.gameObject);
        }
	}


    /// <summary>
    /// Only the first ability of the given type is checked; false when none matches.
    /// </summary>
    public bool CanUseAbility(AbilityType type)
    {
        for (int c = 0; c < abilities.Count; c++)
        {
            if (abilities[c].GetAbilityType() == type)
            {
                return abilities[c].CanUse();
            }
        }

        return false;
    }
}
