/*
 * Flies a camera from input: yaw and pitch accumulate from the gamepad look axes, plus the mouse
 * axes when useMouse is set, and the camera moves along its own forward and right axes.
 */
using UnityEngine;

public class FreeFloatingCamera : MonoBehaviour {
	private float rotationX;
	private float rotationY;
	public float mouseLookSpeed = 5f;
	public float gamepadLookSpeed = 1f;
	public float moveSpeed = 0.5f;
	public bool invertVerticalLook = false;
	public bool useMouse = false;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(useMouse) {
			rotationX += Input.GetAxis("Mouse X") * mouseLookSpeed;
			rotationY += Input.GetAxis("Mouse Y") * mouseLookSpeed;
		}
		rotationX += Input.GetAxis("HorizontalLook") * gamepadLookSpeed;
		// Pitch is negated unless invertVerticalLook is set, and it is clamped to ±90 degrees so
		// the view cannot flip over the top.
		rotationY += Input.GetAxis("VerticalLook") * gamepadLookSpeed * (invertVerticalLook ? 1f : -1f);
		rotationY = Mathf.Clamp (rotationY, -90, 90);
		
		transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
		transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
		
		transform.position += transform.forward * moveSpeed * Input.GetAxis("Vertical");
		transform.position += transform.right * moveSpeed * Input.GetAxis("Horizontal");
	}
}
