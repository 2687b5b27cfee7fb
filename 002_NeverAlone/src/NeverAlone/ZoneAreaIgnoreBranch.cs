/*
 * Marker component: ZoneArea.Encapsulate skips any transform carrying it, with its whole branch.
 */
using UnityEngine;


namespace NeverAlone
{
public class ZoneAreaIgnoreBranch : MonoBehaviour
{
}

}
