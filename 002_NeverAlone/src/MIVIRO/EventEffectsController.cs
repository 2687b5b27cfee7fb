using UnityEngine;

namespace MIVIRO
{
	/// <summary>
	/// Base of the effect controllers that play effects when events of their object occur.
	/// </summary>
	public class EventEffectsController : MonoBehaviour
	{
	}
}
