// Replacement of Standard Assets' FractalNoise: gradient noise summed over octaves as a hybrid multifractal.
// Smooth in x and y, and the same for the same input.
using System;

public class FractalNoise {
	static readonly int[] perm = MakePermutation();

	float lacunarity;
	float octaves;
	float[] exponents;

	public FractalNoise(float inH, float inLacunarity, float inOctaves) {
		lacunarity = inLacunarity;
		octaves = inOctaves;
		exponents = new float[(int)octaves + 1];
		float frequency = 1;
		for (int i = 0; i < exponents.Length; i++) {
			exponents[i] = (float)Math.Pow(frequency, -inH);
			frequency *= lacunarity;
		}
	}

	public float HybridMultifractal(float x, float y, float offset) {
		float result = (Noise(x, y) + offset) * exponents[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i;
		for (i = 1; i < (int)octaves; i++) {
			if (weight > 1) weight = 1;
			float signal = (Noise(x, y) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		float remainder = octaves - (int)octaves;
		if (remainder != 0) result += remainder * Noise(x, y) * exponents[i];
		return result;
	}

	static int[] MakePermutation() {
		var rnd = new Random(1234);
		var p = new int[512];
		for (int i = 0; i < 256; i++) p[i] = i;
		for (int i = 255; i > 0; i--) {
			int j = rnd.Next(i + 1);
			int t = p[i]; p[i] = p[j]; p[j] = t;
		}
		for (int i = 0; i < 256; i++) p[256 + i] = p[i];
		return p;
	}

	// gradient noise in -1..1
	static float Noise(float x, float y) {
		int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
		float fx = x - xi, fy = y - yi;
		xi &= 255; yi &= 255;
		float u = Fade(fx), v = Fade(fy);
		float a = Lerp(Grad(perm[perm[xi] + yi], fx, fy), Grad(perm[perm[xi + 1] + yi], fx - 1, fy), u);
		float b = Lerp(Grad(perm[perm[xi] + yi + 1], fx, fy - 1), Grad(perm[perm[xi + 1] + yi + 1], fx - 1, fy - 1), u);
		return Lerp(a, b, v);
	}

	static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
	static float Lerp(float a, float b, float t) { return a + t * (b - a); }
	static float Grad(int hash, float x, float y) {
		switch (hash & 7) {
		case 0: return x + y;
		case 1: return -x + y;
		case 2: return x - y;
		case 3: return -x - y;
		case 4: return x;
		case 5: return -x;
		case 6: return y;
		default: return -y;
		}
	}
}
