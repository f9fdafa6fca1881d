/*
 * Shows a combo count in a TextMesh. SetValue hides it for a value of zero; otherwise it writes
 * the number and colours it yellow for Good judgements and white for any other. Update reapplies
 * the colour while it is visible.
 */
using UnityEngine;

public class Combo : MonoBehaviour {
	public bool goUp;
	TextMesh textMesh;
	Transform form;
	float scale;
	Color color;
	Color colorCool = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	Color colorGood = new Color(1.0f, 1.0f, 0, 1.0f);
	Renderer ren;
	Vector3 posOri;
	int phase;
	float elap;
	float phase1end = 0.16f;
	float phase2end = 0.16f;

	// Use this for initialization
	void Start () {
		ren = renderer;
		ren.enabled = false;
		textMesh = GetComponent<TextMesh>();
		form = transform;
		posOri = form.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if (ren.enabled)
		{
			ren.material.color = color;
		}
	}
	
	public void SetValue(int value, int judge)
	{
		if (value == 0)
		{
			ren.enabled = false;
			return;
		}
		
		phase = 0;
		elap = 0;
		textMesh.text = value.ToString();
		if (judge == (int)Judge.Good)
		{
			color = colorGood;
		}
		else
		{
			color = colorCool;
		}
		color.a = 1;
		ren.material.SetColor("_Color", color);
		ren.enabled = true;
	}
}
