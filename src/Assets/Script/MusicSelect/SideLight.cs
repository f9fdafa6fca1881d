/*
 * Pulses the renderer's alpha in a loop, rising from 0.3 to 0.9 over 0.5 s and then falling back
 * to 0.3 over 1.2 s.
 */
using UnityEngine;

public class SideLight : MonoBehaviour {

    private Renderer ren;
    private Color color = new Color(1f, 1f, 1f, 0.5f);
    private int phase = 0;
    private float elap;

    private float phase1end = 0.5f;
    private float phase2end = 1.2f;

	// Use this for initialization
	void Start () {
        ren = renderer;
        ren.material.color = color;
	}
	
	// Update is called once per frame
	void Update () {
        elap += Time.deltaTime;
        switch (phase)
        {
            case 0:
                if (elap >= phase1end)
                {
                    phase++;
                    elap = 0f;
                }
                else
                {
                    color.a = 0.3f + (0.6f * elap / phase1end);
                    ren.material.color = color;
                    break;
                }
                // Falling through with goto applies a phase change in the same frame, so the new
                // phase's starting alpha is drawn at once. Any time past the phase end is dropped
                // because elap is reset to 0.
                goto case 1;
            case 1:
                if (elap >= phase2end)
                {
                    phase = 0;
                    elap = 0f;
                    goto case 0;
                }
                else
                {
                    color.a = 0.9f - (0.6f * elap / phase2end);
                    ren.material.color = color;
                }
				break;
        }
	}
}
