/*
 * DrawHit shows the renderer fully opaque and restarts the timer. Update then fades alpha linearly
 * to zero over phase1end seconds, 0.5 by default, and hides the renderer.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour
{
	Renderer ren;
	float elap = 0;
	Color color = Color.white;
	public float phase1end = 0.5f;
	
	void Awake()
	{
		ren = renderer;
		ren.enabled = false;
	}
	
	void Update()
	{
		if (!ren.enabled )
		{
			return;
		}
		
		elap += Time.deltaTime;
		if (elap >= phase1end)
		{
			ren.enabled = false;
			return;
		}
		
		color.a = 1-elap / phase1end;
		ren.material.color = color;
	}
	
	public void DrawHit()
	{
		elap = 0;
		color.a = 1;
		ren.material.color = color;
		ren.enabled = true;
	}
}
