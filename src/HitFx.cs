/*
 * In long mode, cycles through the textures from a random start, showing each for 0.5 /
 * texs.Length seconds, so one loop takes 0.5 s; the object is never destroyed. Otherwise, it shows
 * one random texture and fades out over 0.3 s while growing from 0.8 to 1.0 of its scale, then
 * destroys itself.
 */
using UnityEngine;

public class HitFx : MonoBehaviour {
	
	public Texture2D[] texs;
	public bool longMode = true;
	
	Renderer ren;
	Transform form;
	int idx;
	Color color = new Color(1f, 1f, 1f, 1f);
	float elap;
	float phase1end;
	Vector3 scale;
	
	void Start() {
		ren = renderer;
		if (longMode) {
			phase1end = 0.5f / texs.Length;
		} else {
			phase1end = 0.3f;
			form = transform;
			
			scale = transform.localScale;
			form.localScale = scale * 0.8f;
		}
		idx = Random.Range(0, texs.Length);
		ren.material.mainTexture = texs[idx];
	}
	
	void Update() {
		elap += Time.deltaTime;
		if (longMode) {
			if (elap >= phase1end) {
				elap = 0f;
				idx++;
				if (idx >= texs.Length) {
					idx = 0;
				}
				ren.material.mainTexture = texs[idx];
			}
		} else {
			if (elap >= phase1end)
				DestroyObject(gameObject);
			else {
				float a = elap / phase1end;
				color.a = 1f - a;
				ren.material.color = color;
				
				form.localScale = scale * (0.8f + 0.2f * a);
			}
		}
	}
}
