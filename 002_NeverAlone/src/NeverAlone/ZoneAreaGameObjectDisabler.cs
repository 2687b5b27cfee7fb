using UnityEngine;


namespace NeverAlone
{
/// <summary>
/// Update is left empty on purpose; ZoneArea drives this disabler explicitly with the camera
/// bounds.
/// </summary>
public class ZoneAreaGameObjectDisabler : BranchGameObjectDisabler
{
		protected override void Update()
		{
				// cleaner to use explicit calls rather than Update because we already 
				// have to iterate over these ... however, it does violate the whole 
				// convention of a BranchGameObjectDisabler........
		}
}


}
