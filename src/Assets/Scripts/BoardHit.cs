/*
 * Shows a hit flash on this object's renderer: DrawHit shows it at full opacity and holds it
 * there, and DrawFade then fades it out linearly over 0.2 seconds and hides it.
 */
using UnityEngine;

public class BoardHit : MonoBehaviour
{
	Renderer ren;
	bool hit;
	float elap;
	Color color = Color.white;
	float phase1end = 0.2f;
	
	void Awake()
	{
		ren = renderer;
		ren.enabled = false;
	}
	
	void Update()
	{
		if (!ren.enabled || hit)
		{
			return;
		}
		
		elap += Time.deltaTime;
		if (elap >= phase1end)
		{
			ren.enabled = false;
			return;
		}
		
		color.a = 1 - elap / phase1end;
		ren.material.color = color;
	}
	
	public void DrawHit()
	{
		hit = true;
		color.a = 1;
		ren.material.color = color;
		ren.enabled = true;
	}
	
	public void DrawFade()
	{
		elap = 0;
		hit = false;
	}
}
