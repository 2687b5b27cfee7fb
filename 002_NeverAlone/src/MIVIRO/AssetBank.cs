using System;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// A container of assets of a given type.
    /// </summary>
    /// <typeparam name="T">The type of assets to store in this container.</typeparam>
    public abstract class AssetBank<T> : ScriptableObject where T : UnityEngine.Object
    {
        [SerializeField]
        private T[] m_assets;
        
        [SerializeField]
        private AssetBankSelectMode m_selectMode = AssetBankSelectMode.Random;

        /// <summary>
        /// Starting at -1 makes the first Linear pick index 0.
        /// </summary>
        private int m_assetsIndex = -1;

        /// <summary>
        /// Selects the next asset in the container.
        /// </summary>
        public T SelectNext()
        {
            if (m_assets.Length == 0)
            {
                return null;
            }
            else if (m_assets.Length == 1)
            {
                return m_assets[0];
            }

            // Banks with zero or one asset return early. That guarantees the Random loop below can
            // always find a different index.
            switch (m_selectMode)
            {
                case AssetBankSelectMode.Linear:
                    m_assetsIndex = (m_assetsIndex + 1 < m_assets.Length) ? m_assetsIndex + 1 : 0;
                    break;
                
                case AssetBankSelectMode.Random:
                    var origIndex = m_assetsIndex;

                    // pick a different asset than the previous one
                    while((m_assetsIndex = UnityEngine.Random.Range(0, m_assets.Length)) == origIndex)
                    {
                        continue;
                    }
                    break;

                default:
                    throw new NotImplementedException();
            }

            return m_assets[m_assetsIndex];
        }

        protected virtual void OnEnable()
        {
            // Unserialized banks get an empty array, so SelectNext returns null instead of
            // throwing.
            if (m_assets == null)
            {
                m_assets = new T[0];
            }
        }
    }
}
