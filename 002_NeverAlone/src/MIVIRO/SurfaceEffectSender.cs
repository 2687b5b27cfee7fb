using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	/// <summary>
	/// Plays the surface effect for whatever this object hits, chosen by the receiver and the UV at
	/// the contact.
	/// </summary>
	public class SurfaceEffectSender : MonoBehaviour
	{
		[SerializeField]
		private SurfaceEffectTable m_surfaceEffects = null;

		private void Awake()
		{
			if (m_surfaceEffects == null) { throw new System.ArgumentNullException("m_surfaceEffects"); }
		}

		private void OnCollisionEnter(Collision collision)
		{
			// Collisions with no receiver on any contacted collider are ignored.
			SurfaceEffectReceiver surfaceEffectReceiver = FindSurfaceEffectReceiver(collision);
            if (surfaceEffectReceiver == null)
            {
                return;
            }

			// Raycast into the contact point to determine the texture coordinates where the collision occurred
			Ray ray = new Ray(collision.contacts[0].point + collision.contacts[0].normal * 0.5f, -collision.contacts[0].normal);
			RaycastHit raycastHit;
			// Starts half a unit out along the normal and casts one unit back, so the ray passes
			// through the surface to read textureCoord.
			if (Physics.Raycast(ray, out(raycastHit), 1.0f, PhysicsUtils.SurfaceEffectMask))
			{
				SurfaceEffectTable.SurfaceType surfaceType = surfaceEffectReceiver.GetSurfaceType(raycastHit.textureCoord);
                
				Effect effect = m_surfaceEffects.GetEffect(surfaceType);
				if (effect == null) { return; }
                
				Vector3 contactPosition = Vector3.zero;
				Vector3 contactNormal = Vector3.zero;
                
				foreach (ContactPoint cp in collision.contacts)
				{
					contactPosition += cp.point;
					contactNormal += cp.normal;
				}
				// Position and normal are averaged over all contacts.
				contactPosition /= (float)collision.contacts.Length;
				contactNormal = Vector3.Normalize(contactNormal / (float)collision.contacts.Length);
                
				Vector3 sourcePos = contactPosition;
				Vector3 sourceUp = contactNormal;
				// Builds a frame with up along the contact normal and forward taken from this
				// object's forward; a forward parallel to the normal gives a zero cross product.
				Vector3 xAxis = Vector3.Normalize(Vector3.Cross(sourceUp, this.gameObject.transform.forward));
				Vector3 zAxis = Vector3.Normalize(Vector3.Cross(xAxis, sourceUp));
				Quaternion sourceRot = Quaternion.LookRotation(zAxis, sourceUp);
                
				// Parented to the receiver so the effect stays on the hit surface.
				effect.Play(surfaceEffectReceiver.gameObject.transform, sourcePos, sourceRot);
			}
		}

		private static SurfaceEffectReceiver FindSurfaceEffectReceiver(Collision collision )
		{
			SurfaceEffectReceiver result = null;

			// Loop through all contacts until we find one with a response receiver. This is to
			// provide us with more flexibility, including the possibility of placing the
			// receiver on a prop child that the character walks into, or similarly on a root under the
			// object that collides, etc

			for (int i = 0; i < collision.contacts.Length; i++)
			{
				// The first contact whose collider has a receiver wins.
				result = collision.contacts[i].otherCollider.gameObject.GetComponent<SurfaceEffectReceiver>();
				
				if (result != null) { break; }
			}

			return (result);
		}
	}

}
