/*
 * Plays a judgement message. ShowMsg picks a set of five textures for the type. For 0.16 s the
 * sprite rises 0.12 units into place while stepping through that set, then it holds the last frame
 * for 0.16 s and hides.
 */
using UnityEngine;

public class JudgeMsg : MonoBehaviour 
{
	const int set_size = 5;
	const float phase1end = 0.16f;
	const float phase2end = 0.16f;

	public Texture2D[] texs;
	
	Renderer ren;
	Transform form;
	
	int type;
	Vector3 posOri;
	
	int phase;
	float elap;
	float texIntv;
	
	void Start()
	{
		ren = renderer;
		ren.enabled = false;
		form = transform;
		texIntv = phase1end / set_size;		
		posOri = form.localPosition;
	}
	
	void Update()
	{
		if (ren.enabled) {
			
			elap += Time.deltaTime;
			switch (phase)
			{
			case 0:				// up
				if (elap >= phase1end) {
					form.localPosition = posOri;
					ren.material.mainTexture = texs[set_size * type + set_size-1];
					elap = 0;
					phase++;
				}
				else {
					Vector3 pos = posOri;
					pos.y = posOri.y - 0.12f * (1f - elap / phase1end);
					form.localPosition = pos;
					
					// texIntv is 0.032, so elap 0.1 gives frame 3; elap stays below 0.16 here, so
					// n tops out at 4.
					int n = (int)(elap / texIntv);
					ren.material.mainTexture = texs[set_size * type + n];
				}
				break;
			case 1:				// hold
				if (elap >= phase2end) {
					ren.enabled = false;
				}
				
				break;
			}
		}
	}
	
	public void ShowMsg(int n)
	{
		phase = 0;
		elap = 0;
		type = n;
		ren.material.mainTexture = texs[set_size * type];
		ren.enabled = true;
	}
}
