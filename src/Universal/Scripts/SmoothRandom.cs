/*
 * Produces smoothly varying pseudo-random values by sampling one lazily created FractalNoise at a
 * time value of Time.time × 0.01 × speed. GetVector3 passes a different second argument for each
 * axis so the axes differ, and Get(float) scales that time by a further 0.01.
 */
using UnityEngine;

public class SmoothRandom
{
	static FractalNoise s_Noise;
	
	
	public static Vector3 GetVector3(float speed)
	{
		float time = Time.time * 0.01f * speed;
		return new Vector3((float)Get().HybridMultifractal(time, 15.73f, 0.58f),
                           (float)Get().HybridMultifractal(time, 63.94f, 0.58f),
                           (float)Get().HybridMultifractal(time, 0.2f, 0.58f));
	}
	
	public static float Get(float speed)
	{
		float time = Time.time * 0.01f * speed;
		return (float)Get().HybridMultifractal(time * 0.01f, 15.7f, 0.65f);
	}
	
	private static FractalNoise Get()
	{
		if (s_Noise == null)
			s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
		
		return s_Noise;
	}
}
