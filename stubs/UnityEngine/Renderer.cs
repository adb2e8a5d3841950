// Stands in for the engine's renderers, materials and textures (they keep what is set; nothing is drawn).
namespace UnityEngine {
	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 extents => size * 0.5f;
	}

	public class Renderer : Component {
		Material mat;

		public bool enabled { get; set; } = true;

		public Material material {
			get {
				if (mat == null) mat = new Material();
				return mat;
			}
			set => mat = value;
		}

		/// <summary>
		/// Here the box is the transform's position with its lossy scale as size, while the engine
		/// measures the mesh's world-space extent, so rotation and mesh size count there.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class MeshRenderer : Renderer {
	}

	public class TrailRenderer : Renderer {
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[0];

		public int vertexCount => positions.Length;
		public float startWidth { get; private set; } = 1f;
		public float endWidth { get; private set; } = 1f;

		public void SetVertexCount(int count) {
			System.Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position) {
			positions[index] = position;
		}

		public Vector3 GetPosition(int index) => positions[index];

		public void SetWidth(float start, float end) {
			startWidth = start;
			endWidth = end;
		}
	}

	public class Material : Object {
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		readonly Color[] pixels;

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		// Row by row, starting with the bottom row.
		public Color[] GetPixels() => (Color[])pixels.Clone();
	}
}
