/*
 * Provides a public DeleteCloudData method whose body is empty, so calling it changes nothing.
 */
using UnityEngine;

namespace NeverAlone.UI
{
    public class DebugCloudSaveBehavior : MonoBehaviour
    {
        public void DeleteCloudData()
        {
        }
    }
}
