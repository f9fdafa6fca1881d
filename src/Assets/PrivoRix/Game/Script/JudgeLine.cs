/*
 * The renderer rests at 0.8 alpha. DrawHit restarts a flash that jumps to full alpha and fades
 * linearly back to 0.8 over 0.5 seconds, after which phase -1 stops the updates.
 */
using UnityEngine;

public class JudgeLine : MonoBehaviour 
{
	Renderer ren;
	float elap;
	Color color = Color.white;
	int phase = -1;
	float phase1end = 0.5f;
	
	void Awake()
	{
		ren = renderer;
		color.a = 0.8f;
		ren.material.color = color;
	}

	void Update()
	{
		if (phase >= 0) {
			elap += Time.deltaTime;
		    switch (phase)
			{
			case 0:
				if (elap >= phase1end) {
					color.a = 0.8f;
					ren.material.color = color;
					phase = -1;
				}
				else {
					color.a = 0.8f + 0.2f * (1f - elap / phase1end);
					ren.material.color = color;
				}
				break;
			}
		}
	}
	
	public void DrawHit()
	{
		elap = 0;
		phase = 0;
	}
}
