/*
 * Tells a colliding object which surface type it hit: either a fixed type set in the inspector, or
 * one looked up from a 4 by 4 grid over the UV square.
 */
using UnityEngine;

namespace MIVIRO
{
	public class SurfaceEffectReceiver : MonoBehaviour
	{
        private const uint s_cellCount = 16;
        private const uint s_cellCountHorz = 4;
        private const uint s_cellCountVert = 4;
        private static readonly Vector2 s_cellSize = new Vector2(1.0f / s_cellCountHorz, 1.0f / s_cellCountVert);

		[SerializeField]
		private SurfaceEffectTable.SurfaceType	m_surface				= SurfaceEffectTable.SurfaceType.None;
		[SerializeField]
		private bool							m_overrideSurfaceSample	= true;

		public SurfaceEffectTable.SurfaceType	GetSurfaceType(Vector2 uv)
		{
            SurfaceEffectTable.SurfaceType result= SurfaceEffectTable.SurfaceType.None;

			if (m_overrideSurfaceSample)
			{
				// The uv argument is ignored in this mode.
				result = m_surface;
			}
			else 
			{
				// We would have to construct a control texture in order to implement this, which would
				// be possible, but that work is not yet justified and will be deferred until needed
				result = SampleVirtualTexture(uv);
			}

			return(result);
		}

		private void Awake()
		{
            Collider myCollider = this.gameObject.GetComponent<Collider>(); 
            if (myCollider == null)
            {
                return;
            }
		}

        public static SurfaceEffectTable.SurfaceType SampleVirtualTexture(Vector2 uv)
        {
            SurfaceEffectTable.SurfaceType result = SurfaceEffectTable.SurfaceType.None;

            // Clamping just below 1 keeps the last row and column in range: a uv of 1.0 maps to
            // index 3, not 4.
            uv.x = Mathf.Clamp(uv.x, 0.0f, 0.999f);
            uv.y = Mathf.Clamp(uv.y, 0.0f, 0.999f);

            int     x    = (int)(uv.x / s_cellSize.x);
            int     y    = (int)(uv.y / s_cellSize.y);
            // Row-major cell index from 0 to 15, cast directly to the enum; uv (0.6, 0.3) gives x
            // 2, y 1, cell 6.
            int     cell = y * (int)s_cellCountHorz + x;
            result = (SurfaceEffectTable.SurfaceType)cell;
            
            return result;
        }
	}

}
