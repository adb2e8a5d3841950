/*
 * Stretches a two-point line mesh from startPoint to endPoint once, in Start, and can also fit the
 * texture tiling to the line's length and add a box collider over the points' vertical span. A
 * CustomLineRenderer on the same object draws the line, and one is added if it is absent. Nothing
 * runs after Start, so moving the endpoints later does not update the mesh, tiling or collider.
 */
using UnityEngine;

class CustomHorizontalCableStretcher : MonoBehaviour {
    public Transform startPoint;
    public Transform endPoint;
    public bool createCollider=false;
    public float width = 0.2f;
    private CustomLineRenderer lineRenderer;
    public bool autoTiling = true;
    // Use this for initialization
    void Start() {
        lineRenderer = GetComponent<CustomLineRenderer>();
        if (lineRenderer == null)
        {
            Debug.Log("CUSTOM LINE RENDERER NOT THERE");
            lineRenderer = gameObject.AddComponent<CustomLineRenderer>();
        }
        // Both positions and the width are set before UpdateMesh, which builds the mesh against
        // the main camera.
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(0, startPoint.position);
        lineRenderer.SetPosition(1, endPoint.position);
        lineRenderer.SetWidth(width);
        lineRenderer.UpdateMesh(Camera.main);
        Vector3 vec = startPoint.position - endPoint.position;
        // Reading renderer.material gives this object its own material instance, so the scale
        // change leaves other users of the shared material alone.
        if (autoTiling && renderer.material != null)
        {
            Material mat = renderer.material;
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float aspectRatio = screenWidth / screenHeight;
            if (mat.mainTexture != null)
            {
                // Divided as floats, so a texture wider than the screen still tiles.
                // For example, 960/256 = 3.75, then divided by 2 * aspect.
                float tileX = screenWidth / mat.mainTexture.width / (2f * aspectRatio);
                float tileY = screenHeight / mat.mainTexture.height / 2f;
                float distanceX = Vector3.Magnitude(vec);
                mat.mainTextureScale = new Vector2(Mathf.Max(Mathf.Abs(tileX * distanceX), 0f),
                                                    Mathf.Max(Mathf.Abs(1f), 1f));
            }
        }
        if (createCollider == true)
        {
            BoxCollider bCollider = gameObject.AddComponent("BoxCollider") as BoxCollider;
            if (bCollider != null)
            {
                // The collider's height spans only the vertical distance between the points. Its
                // center is the points' middle, offset relative to this object's y.
                bCollider.size = new Vector3(0.1f, Mathf.Abs(startPoint.position.y - endPoint.position.y), 1.0f);
                bCollider.center = new Vector3(0, 
                                                (startPoint.position.y + endPoint.position.y) * 0.5f - transform.position.y, 
                                                0);
            }
        }
    }
}
