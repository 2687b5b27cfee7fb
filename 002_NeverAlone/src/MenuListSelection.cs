/*
 * Marker placed on each option widget that carries its level index.
 */
using UnityEngine;

public class MenuListSelection : MonoBehaviour
{
    public int m_levelIndex;
}
