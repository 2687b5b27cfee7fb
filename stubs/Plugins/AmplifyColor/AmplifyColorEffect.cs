// Stand-in for Amplify Color's AmplifyColorEffect: the camera's colour-grading effect, which the
// game only turns on and off (Behaviour.enabled); nothing is drawn.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}
