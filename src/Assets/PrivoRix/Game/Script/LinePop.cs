/*
 * Over 0.3 seconds the object grows to twice its starting scale, fades from full to zero alpha and
 * drifts along dir at five times its length per second, then destroys itself.
 */
using UnityEngine;

public class LinePop : MonoBehaviour 
{
	public Vector3 dir = new Vector3(0, 0, 0);

	Transform form;
	Renderer ren;
	
	Vector3 scale;
	Color color = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f);
	float elap = 0;
	float phase1end = 0.3f;

	void Start()
	{
		form = transform;
		ren = renderer;
		// The object is detached first, so later localPosition moves happen in world space.
		transform.parent = null;
		
		scale = form.localScale;
		ren.material.color = color;		
	}
	
	void Update () 
	{
		elap += Time.deltaTime;
		if (elap >= phase1end) {
			Object.DestroyObject(gameObject);
		}
		else {
			form.localScale = scale * (1f + elap / phase1end);
			color.a = 1f - elap / phase1end;
			ren.material.color = color;
			
			form.localPosition += dir * Time.deltaTime * 5;
		}
	}
}
