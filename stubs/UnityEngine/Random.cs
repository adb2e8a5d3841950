// Stands in for the engine's Random (seeded random numbers).
namespace UnityEngine {
	public static class Random {
		const int Seed = 12345;
		static System.Random rng = new System.Random(Seed);

		// Inclusive of both ends.
		public static float Range(float min, float max) {
			double t = rng.Next() / (double)(int.MaxValue - 1);
			return min + (float)t * (max - min);
		}

		// max is exclusive; returns min when max <= min.
		public static int Range(int min, int max) {
			if (max <= min) return min;
			return rng.Next(min, max);
		}

		internal static void Reset() {
			rng = new System.Random(Seed);
		}
	}
}
