/*
 * A MonoBehaviour exposing Play and Stop methods that change no state.
 */
using UnityEngine;

public class Cinematic : MonoBehaviour
{
    public void Play()
    {
    }

    public void Stop()
    {
    }
}
