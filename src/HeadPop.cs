/*
 * Fades a detached object's material in from transparent over 0.1 s, then out over 0.3 s, and then
 * destroys the object.
 */
using UnityEngine;

public class HeadPop : MonoBehaviour {
	
	const float phase1end = 0.1f;
	const float phase2end = 0.3f;
	Renderer ren;
	int phase;
	float elap;
	Color color = new Color(1f, 1f, 1f, 0f);
	
	void Start() {
		transform.parent = null;
		ren = renderer;
		ren.material.color = color;
	}
	
	void Update() {
		elap += Time.deltaTime;
		switch (phase) {
		case 0:
			if (elap >= phase1end) {
				// Resetting elap makes the fade-out phase time itself from zero.
				elap = 0f;
				phase++;
				color.a = 1f;
				ren.material.color = color;
			} else {
				color.a = elap / phase1end;
				ren.material.color = color;
			}
			break;
		case 1:
			if (elap >= phase2end)
				DestroyObject(gameObject);
			else {
				color.a = 1f - elap / phase2end;
				ren.material.color = color;
			}
			break;
		}
	}
}
