using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line drawn as a mesh strip: each point (a CustomLineVertex) gives two mesh vertices, half its
/// width either side of the line in the camera's view plane. The mesh is rebuilt only by UpdateMesh.
/// </summary>
public class CustomLineRenderer : MonoBehaviour {
	private List<CustomLineVertex> vertices = new List<CustomLineVertex>();
	private MeshFilter meshFilter;
	private Mesh mesh;
	
	private void Awake() {
		// Callers read renderer.material right after adding this component.
		meshFilter = GetComponent<MeshFilter>();
		if(meshFilter == null){
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if(GetComponent<MeshRenderer>() == null){
			gameObject.AddComponent<MeshRenderer>();
		}
		mesh = new Mesh();
		meshFilter.mesh = mesh;
	}
	
	public void SetVertexCount(int count) {
		while(vertices.Count < count){
			vertices.Add(new CustomLineVertex());
		}
		vertices.RemoveRange(count, vertices.Count - count);
	}
	
	public void SetPosition(int index, Vector3 position) {
		vertices[index].position = position;
	}
	
	public void SetWidth(float width) {
		foreach(CustomLineVertex vertex in vertices){
			vertex.width = width;
		}
	}
	
	public void UpdateMesh(Camera camera) {
		int count = vertices.Count;
		Vector3[] meshVertices = new Vector3[count * 2];
		Vector2[] uv = new Vector2[count * 2];
		Color[] colors = new Color[count * 2];
		int[] triangles = new int[(count > 1 ? count - 1 : 0) * 6];
		for(int i = 0; i < count; i++){
			CustomLineVertex vertex = vertices[i];
			// The line's direction at a point runs from its previous to its next neighbour.
			Vector3 along = vertices[i < count - 1 ? i + 1 : i].position - vertices[i > 0 ? i - 1 : i].position;
			Vector3 across = Vector3.Cross(along, camera.transform.forward).normalized * (vertex.width * 0.5f);
			// The points are in the world; the mesh is drawn in this object's own space.
			meshVertices[2 * i] = transform.InverseTransformPoint(vertex.position + across);
			meshVertices[2 * i + 1] = transform.InverseTransformPoint(vertex.position - across);
			float u = count > 1 ? (float)i / (count - 1) : 0f;
			uv[2 * i] = new Vector2(u, 1f);
			uv[2 * i + 1] = new Vector2(u, 0f);
			colors[2 * i] = vertex.color;
			colors[2 * i + 1] = vertex.color;
			if(i > 0){
				// Two triangles between this pair and the previous one.
				int t = (i - 1) * 6;
				int v = (i - 1) * 2;
				triangles[t] = v;
				triangles[t + 1] = v + 1;
				triangles[t + 2] = v + 2;
				triangles[t + 3] = v + 2;
				triangles[t + 4] = v + 1;
				triangles[t + 5] = v + 3;
			}
		}
		mesh.Clear();
		mesh.vertices = meshVertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}
}
