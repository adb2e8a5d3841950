// Stands in for the engine's Rect (screen rectangle struct).
namespace UnityEngine {
	/// <summary>
	/// Unlike the engine's Rect, this has no Contains, center or size.
	/// </summary>
	public struct Rect {
		float m_x, m_y, m_width, m_height;

		public Rect(float x, float y, float width, float height) {
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		public Rect(Rect source) : this(source.m_x, source.m_y, source.m_width, source.m_height) {
		}

		public float x { get => m_x; set => m_x = value; }
		public float y { get => m_y; set => m_y = value; }
		public float width { get => m_width; set => m_width = value; }
		public float height { get => m_height; set => m_height = value; }

		public float xMin {
			get => m_x;
			set { float oldMax = xMax; m_x = value; m_width = oldMax - m_x; }
		}

		public float yMin {
			get => m_y;
			set { float oldMax = yMax; m_y = value; m_height = oldMax - m_y; }
		}

		public float xMax {
			get => m_x + m_width;
			set => m_width = value - m_x;
		}

		public float yMax {
			get => m_y + m_height;
			set => m_height = value - m_y;
		}
	}
}
