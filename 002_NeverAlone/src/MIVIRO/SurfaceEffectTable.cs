/*
 * ScriptableObject asset that maps each surface type to one serialized Effect slot. GetEffect
 * switches on the type and returns the matching field, so callers look up an effect by surface
 * with no other state involved.
 */
using UnityEngine;

namespace MIVIRO
{
	public class SurfaceEffectTable : ScriptableObject
	{
        /// <summary>
        /// Only None is numbered explicitly (0); the rest count up from it, so Snow02 is 12.
        /// Inserting a member mid-list shifts every later value, which changes what any stored
        /// integer maps to.
        /// </summary>
        public enum SurfaceType
        {
            None = 0,
            Dirt,
            Wood,
            Water,
            Snow,
            Ice,
            Spirit,
            Flesh,
            Fur,
            DeepSnow,
            Branch,
            Snow01,
            Snow02,
        }

        /// <summary>
        /// There is one slot per enum member. A slot left unassigned in the asset makes GetEffect
        /// return null for that surface.
        /// </summary>
        [SerializeField]
        private Effect mSurfaceEffectNone;

        [SerializeField]
        private Effect mSurfaceEffectDirt;

        [SerializeField]
        private Effect mSurfaceEffectWood;

        [SerializeField]
        private Effect mSurfaceEffectWater;

        [SerializeField]
        private Effect mSurfaceEffectSnow;

        [SerializeField]
        private Effect mSurfaceEffectIce;

        [SerializeField]
        private Effect mSurfaceEffectSpirit;

        [SerializeField]
        private Effect mSurfaceEffectFlesh;

        [SerializeField]
        private Effect mSurfaceEffectFur;

        [SerializeField]
        private Effect mSurfaceEffectDeepSnow;

        [SerializeField]
        private Effect mSurfaceEffectBranch;

        [SerializeField]
        private Effect mSurfaceEffectSnow01;

        [SerializeField]
        private Effect mSurfaceEffectSnow02;

        /// <summary>
        /// Adding a surface type needs both a new field and a case here. A type without a case, or
        /// an integer cast outside the enum, falls to default and returns null.
        /// </summary>
        public Effect GetEffect(SurfaceType surface)
        {
            switch (surface)
            {
                case SurfaceType.None:
                    return mSurfaceEffectNone;
                case SurfaceType.Dirt:
                    return mSurfaceEffectDirt;
                case SurfaceType.Wood:
                    return mSurfaceEffectWood;
                case SurfaceType.Water:
                    return mSurfaceEffectWater;
                case SurfaceType.Snow:
                    return mSurfaceEffectSnow;
                case SurfaceType.Ice:
                    return mSurfaceEffectIce;
                case SurfaceType.Spirit:
                    return mSurfaceEffectSpirit;
                case SurfaceType.Flesh:
                    return mSurfaceEffectFlesh;
                case SurfaceType.Fur:
                    return mSurfaceEffectFur;
                case SurfaceType.DeepSnow:
                    return mSurfaceEffectDeepSnow;
                case SurfaceType.Branch:
                    return mSurfaceEffectBranch;
                case SurfaceType.Snow01:
                    return mSurfaceEffectSnow01;
                case SurfaceType.Snow02:
                    return mSurfaceEffectSnow02;
                default:
                    return null;
            }
        }
	}
}
