// Stands in for the engine's Java bridge; there is no Java here. A plugin's stand-in answers the
// calls of the Java objects it hands out.
namespace UnityEngine {
	public class AndroidJavaObject : System.IDisposable {
		public virtual T Call<T>(string methodName, params object[] args) {
			return default(T);
		}

		public virtual T Get<T>(string fieldName) {
			return default(T);
		}

		// Releases the Java reference; nothing is held here.
		public void Dispose() {
		}
	}
}
