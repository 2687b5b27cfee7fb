/*
 * Each frame, places four border transforms just inside the edges of what borderCamera sees at the
 * depth of the top transform. Update measures that depth along z, turns viewport corners (0,0) and
 * (1,1) into world points, then moves each border inward by half of a fixed 0.5 size plus the
 * serialized anchor offset. Left and right keep this object's y, top and bottom keep its x, and
 * every border keeps its own z.
 */
using UnityEngine;

public class BELVONIACameraBordersDetector : MonoBehaviour
{
    public Transform top;

    public Transform bottom;

    public Transform right;

    public Transform left;

    public float zDistanceFromCamera = 0.0f;

    public Camera borderCamera;

    [SerializeField]
    private Vector2 _anchorOffset;

    private void Start()
    {
        this.zDistanceFromCamera = (this.top.position.z - this.borderCamera.transform.position.z);
    }

    private void Update()
    {
        this.zDistanceFromCamera = (this.top.position.z - this.borderCamera.transform.position.z);
        // Assigning to Vector2 drops z, since only the x and y of each corner are needed.
        Vector2 bottomLeft = this.borderCamera.ViewportToWorldPoint(new Vector3(0f, 0f, this.zDistanceFromCamera));
        Vector2 topRight = this.borderCamera.ViewportToWorldPoint(new Vector3(1f, 1f, this.zDistanceFromCamera));
        this.AnchorLeft(bottomLeft.x, 0.5f);
        this.AnchorRight(topRight.x, 0.5f);
        this.AnchorTop(topRight.y, 0.5f);
        this.AnchorBottom(bottomLeft.y, 0.5f);
    }

    /// <summary>
    /// The returned Vector3 has z 0, because the corner passes through a Vector2 first.
    /// </summary>
    public static Vector3 FixCameraBorders(Camera camera, float zPosition)
    {
        float depth = zPosition - camera.transform.position.z;
        Vector2 topRight = camera.ViewportToWorldPoint(new Vector3(1f, 1f, depth));

        return topRight;
    }

    private void AnchorLeft(float leftBorder, float width)
    {
        // Example: left edge at -8, width 0.5 and offset x 0.1 give -8 + 0.25 + 0.1 = -7.85.
        float x = leftBorder + width / 2f + this._anchorOffset.x;
        this.left.transform.position = new Vector3(x, base.transform.position.y, this.left.transform.position.z);
    }

    private void AnchorRight(float rightBorder, float width)
    {
        float x = rightBorder - width / 2f - this._anchorOffset.x;
        this.right.transform.position = new Vector3(x, base.transform.position.y, this.right.transform.position.z);
    }

    private void AnchorTop(float topBorder, float height)
    {
        float y = topBorder - height / 2f - this._anchorOffset.y;
        this.top.transform.position = new Vector3(base.transform.position.x, y, this.top.transform.position.z);
    }

    private void AnchorBottom(float bottomBorder, float height)
    {
        float y = bottomBorder + height / 2f + this._anchorOffset.y;
        this.bottom.transform.position = new Vector3(base.transform.position.x, y, this.bottom.transform.position.z);
    }
}
