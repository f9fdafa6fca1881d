/*
 * Shows a number on a TextMesh and pulses it when SetValue changes it. Over 0.1 s it grows to 1.2
 * times its size and full opacity, then swaps in the new number. It then shrinks back to base size
 * and 0.8 alpha over another 0.1 s.
 */
using UnityEngine;

public class MultiNum : MonoBehaviour
{
	private const float	phase1end = 0.1f;
	private const float	phase2end = 0.1f;
	
	public int			num;

	private Transform	form;
	private Renderer	ren;
	private TextMesh	meshText;
	private float		elap;
	private Vector3		scale;
	/// <summary>
	/// -1 is idle, 0 is growing and 1 is shrinking.
	/// </summary>
	private int			phase = -1;
	private Color		color = new Color(1f, 1f, 1f, 0.8f);

	private void Awake()
	{
		form = transform;
		ren = renderer;

		meshText = GetComponent<TextMesh>();
		scale = form.localScale;
	}
	
	private void Start()
	{
		ren.material.color = color;
	}

	private void Update()
	{
		if (phase >= 0) {
			elap += Time.deltaTime;
			switch(phase) {
			case 0: // growing
				if (elap >= phase1end) {
					meshText.text = num.ToString();
					phase++;
					elap = 0f;
					// Shrinking starts in the same frame, with elap reset.
					goto case 1;
				}
				else {
					// For example, elap 0.05 gives ratio 0.5, so scale 1.1 and alpha 0.9.
					float ratio = elap / phase1end;
					form.localScale = scale * (1f + 0.2f * ratio);
					color.a = 0.8f + 0.2f * ratio;
					ren.material.color = color;
				}
				break;
				
			case 1: // shrink
				if (elap >= phase2end) {
					phase = -1;
					form.localScale = scale;
					color.a = 0.8f;
					ren.material.color = color;
				}
				else {
					float ratio = 1f - (elap / phase2end);
					form.localScale = scale * (1f + 0.2f * ratio);
					color.a = 0.8f + 0.2f * ratio;
					ren.material.color = color;
				}
				break;
			}
		}
	}
	
	public void SetValue(int value) {
		phase = 0;
		elap = 0f;
		// The text keeps the old number while the label grows; the new one appears when growth
		// ends.
		meshText.text = num.ToString();
		num = value;
	}
	
	public void SetInitValue(int value) {
		num = value;
		meshText.text = num.ToString();
	}
}
