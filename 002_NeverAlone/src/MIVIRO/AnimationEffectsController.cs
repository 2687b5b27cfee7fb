using UnityEngine;

namespace MIVIRO
{
	/// <summary>
	/// Base of the effect controllers that follow how their object moves and animates; it finds the
	/// object's animation.
	/// </summary>
	public class AnimationEffectsController : MonoBehaviour
	{
		protected BasicAnimation m_animation;

		protected virtual void Awake()
		{
			m_animation = GetComponent<BasicAnimation>();
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnDestroy()
		{
			m_animation = null;
		}
	}
}
