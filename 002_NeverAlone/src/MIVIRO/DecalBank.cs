/*
 * Asset bank of GameObjects; all selection logic is inherited from AssetBank.
 */
using UnityEngine;

namespace MIVIRO
{
    public class DecalBank : AssetBank<GameObject>
    {
    }
}
