using UnityEngine;

/// <summary>
/// Cross-fades two textures via the material's _Percentage, moving the outgoing texture to
/// _MainTex.
/// </summary>
public class BackgroundTransitionObject : MultistepKeyframeCurve<Texture2D>, IMultistepKeyframeGameObject<Texture2D>
{
	public bool m_useChildren = false; 	//apply to the children instead of this object's own material
	public bool m_debug = false;

	public override void Blend(float amount)
	{
		// Clamped because the value goes straight to the shader as a 0..1 percentage.
		amount = Mathf.Clamp(amount, 0,1);
		//this only works if the object is a plane.
		if(m_useChildren)
		{
			for(int i = 0 ; i < transform.childCount; ++i)
			{
				// Every child must have a Renderer.
				transform.GetChild(i).GetComponent<Renderer>().material.SetFloat("_Percentage", amount);   //how much to display					
			}
		}
		else
		{//if we don't want to use children, then we are using the material itself
            GetComponent<Renderer>().material.SetFloat("_Percentage", amount);   //how much to display									
		}
		
	}

	public override void SetNextObject(Texture2D tex)
	{
		Texture oldTexture = null;

		if(m_useChildren)
		{
			for(int i = 0 ; i < transform.childCount; ++i)
			{
				oldTexture = transform.GetChild(i).GetComponent<Renderer>().material.GetTexture("_SecondTex");
				float fOldAmt = transform.GetChild(i).GetComponent<Renderer>().material.GetFloat("_Percentage");
				
				transform.GetChild(i).GetComponent<Renderer>().material.SetTexture("_SecondTex", tex);
				transform.GetChild(i).GetComponent<Renderer>().material.SetTexture("_MainTex", oldTexture);
				// Swapping textures swaps ends, so 1 minus the old amount keeps the visible mix,
				// e.g. 0.3 becomes 0.7.
				transform.GetChild(i).GetComponent<Renderer>().material.SetFloat("_Percentage",1-fOldAmt);   //reverse in case we are in the middle of a transition
			}
		}
		else
		{
			oldTexture = GetComponent<Renderer>().material.GetTexture("_SecondTex");
			float fOldAmt = GetComponent<Renderer>().material.GetFloat("_Percentage");

			GetComponent<Renderer>().material.SetTexture("_SecondTex", tex);
			GetComponent<Renderer>().material.SetTexture("_MainTex", oldTexture);
            GetComponent<Renderer>().material.SetFloat("_Percentage", 1-fOldAmt);
		}
	}

	/// <summary>
	/// Intentionally empty; only forward transitions change textures.
	/// </summary>
	public override void SetPrevObject(Texture2D tex)
	{

	}
}
