/*
 * Animates a hit particle after Init is called; until then Update does nothing. Init picks a
 * colour and a random drift by type: 1 drifts up, 2 right, 3 left, and any other type has no
 * drift. Over 0.3 s the particle fades out and shrinks from 1.1 to 0.7 of its scale while
 * drifting, then destroys itself.
 */
using UnityEngine;

public class HitCircle : MonoBehaviour {
	
	public Color[] colors;
	const float moveRate = 0.1f;
	float phase1end = 0.2f;
	float phase2end = 0.3f;
	
	Renderer ren;
	Transform form;
	Vector3 scale;
	Color color;
	int phase;
	float elap;
	float cx, cy;
	Vector3 pos;
	bool fInit;
	
	public void Init(int type, int colorIdx) {
		color = colors[colorIdx];
		ren = renderer;
		ren.material.color = color;
		form = transform;
		scale = form.localScale;
		pos = form.localPosition;
		switch (type) {
		case 1:
			cx = Random.Range(-0.4f, 0.4f);
			cy = Random.Range(0.6f, 1f);
			break;
		case 2:
			cx = Random.Range(0.6f, 1f);
			cy = Random.Range(-0.4f, 0.4f);
			break;
		case 3:
			cx = Random.Range(-1f, -0.6f);
			cy = Random.Range(-0.4f, 0.4f);
			break;
		}
		fInit = true;
	}
	
	void Update() {
		if(!fInit)
			return;
		
		elap += Time.deltaTime;
		float a;
		switch (phase) {
		case 0:
		
			if (elap >= phase2end)
				DestroyObject(gameObject);
			else{
				a = elap / phase2end;
				color.a = 1f - a;
				ren.material.color = color;
				
				// With a running from 0 to 1, the scale factor falls from 1.1 to 0.7.
				form.localScale = scale * (1.1f - 0.4f * a);
				
				pos.x += cx * Time.deltaTime;
				pos.y += cy * Time.deltaTime;
				form.localPosition = pos;
			}
			break;
		}
	}
}
