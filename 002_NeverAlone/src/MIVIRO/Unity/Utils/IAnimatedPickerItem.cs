using UnityEngine;

namespace MIVIRO.Unity.Utils
{
    /// <summary>
    /// A picker item that animates by its closeness to the picker's centre.
    /// </summary>
    public interface IAnimatedPickerItem
    {
        Vector3 Position { get; }

        /// <summary>
        /// 1 at the centre, falling to 0 at the edge.
        /// </summary>
        void SetAnimationValue(float value);
    }
}
