// Stand-in for Unity Standard Assets' MouseLook: turns its object with the mouse axes while
// enabled.
namespace UnityEngine
{
    public class MouseLook : MonoBehaviour
    {
        public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }

        public RotationAxes axes = RotationAxes.MouseXAndY;
        public float sensitivityX = 15f;
        public float sensitivityY = 15f;
        public float minimumY = -60f;
        public float maximumY = 60f;

        float m_rotationY;

        void Update()
        {
            if (axes != RotationAxes.MouseY)
                transform.Rotate(0f, Input.GetAxis("Mouse X") * sensitivityX, 0f);
            if (axes != RotationAxes.MouseX)
            {
                m_rotationY = Mathf.Clamp(m_rotationY + Input.GetAxis("Mouse Y") * sensitivityY, minimumY, maximumY);
                Vector3 e = transform.localEulerAngles;
                transform.localEulerAngles = new Vector3(-m_rotationY, e.y, 0f);
            }
        }
    }
}
