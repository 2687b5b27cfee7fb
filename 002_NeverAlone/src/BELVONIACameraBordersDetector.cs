using UnityEngine;

/// <summary>
/// Keeps the four border transforms on the visible edges of borderCamera. Edges are re-measured
/// every frame so that camera moves and aspect changes are followed.
/// </summary>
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
        // Depth comes from top only, so all four borders are assumed to share its z.
        this.zDistanceFromCamera = (this.top.position.z - this.borderCamera.transform.position.z);
        // Viewport (0,0) is the bottom-left corner and (1,1) the top-right, both at that depth.
        Vector2 vector = this.borderCamera.ViewportToWorldPoint(new Vector3(0f, 0f, this.zDistanceFromCamera));
        Vector2 vector2 = this.borderCamera.ViewportToWorldPoint(new Vector3(1f, 1f, this.zDistanceFromCamera));
        float x = vector.x;
        float y = vector.y;
        float x2 = vector2.x;
        float y2 = vector2.y;
        // 0.5 is the assumed border thickness, so each centre sits 0.25 inside its edge. For
        // example, a left edge of -8 gives x = -7.75 plus the offset.
        this.AnchorLeft(x, 0.5f);
        this.AnchorRight(x2, 0.5f);
        this.AnchorTop(y2, 0.5f);
        this.AnchorBottom(y, 0.5f);
    }

    /// <summary>
    /// Returns the world-space top-right corner at zPosition. The Vector2 cast drops z, so the
    /// result always has z 0.
    /// </summary>
    public static Vector3 FixCameraBorders(Camera camera, float zPosition)
    {
        float num = zPosition - camera.transform.position.z;
        Vector2 vector = camera.ViewportToWorldPoint(new Vector3(1f, 1f, num));

        return (Vector3)vector;
    }

    private void AnchorLeft(float leftBorder, float width)
    {
        // A positive _anchorOffset moves every border inward. Left and right keep this object's y;
        // top and bottom keep its x.
        float num = leftBorder + width / 2f + this._anchorOffset.x;
        this.left.transform.position = new Vector3(num, base.transform.position.y, this.left.transform.position.z);
    }

    private void AnchorRight(float rightBorder, float width)
    {
        float num = rightBorder - width / 2f - this._anchorOffset.x;
        this.right.transform.position = new Vector3(num, base.transform.position.y, this.right.transform.position.z);
    }

    private void AnchorTop(float topBorder, float height)
    {
        float num = topBorder - height / 2f - this._anchorOffset.y;
        this.top.transform.position = new Vector3(base.transform.position.x, num, this.top.transform.position.z);
    }

    private void AnchorBottom(float bottomBorder, float height)
    {
        float num = bottomBorder + height / 2f + this._anchorOffset.y;
        this.bottom.transform.position = new Vector3(base.transform.position.x, num, this.bottom.transform.position.z);
    }
}
