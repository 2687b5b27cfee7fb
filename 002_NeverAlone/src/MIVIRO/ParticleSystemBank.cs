/*
 * Asset bank of ParticleSystem assets; all selection logic is inherited from AssetBank.
 */
using UnityEngine;

namespace MIVIRO
{
    public class ParticleSystemBank : AssetBank<ParticleSystem>
    {
    }
}
