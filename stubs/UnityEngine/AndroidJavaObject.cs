// Stands in for the engine's Java bridge; there is no Java here.
namespace UnityEngine {
	public class AndroidJavaObject {
		public T Call<T>(string methodName, params object[] args) {
			return default(T);
		}

		public T Get<T>(string fieldName) {
			return default(T);
		}
	}
}
