/*
 * Empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace NeverAlone
{
    public class OptimizeBranchExemption : MonoBehaviour
    {
    }
}
