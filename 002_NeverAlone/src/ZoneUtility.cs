/*
 * Declares ZoneUtility, a class with no fields or methods.
 */
using UnityEngine;

public class ZoneUtility
{
}
