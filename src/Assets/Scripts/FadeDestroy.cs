using UnityEngine;

public class FadeDestroy : MonoBehaviour
{

	Renderer ren;
	float elap = 0;
	Color color = Color.white;
	public float phase1end = 0.2f;

	// Use this for initialization
	void Awake()
	{
		ren = renderer;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Fades from opaque to transparent over phase1end seconds, then destroys its object.
		elap += Time.deltaTime;
		if (elap >= phase1end)
		{
			DestroyObject(gameObject);
			return;
		}

		color.a = 1-elap / phase1end;
		ren.material.color = color;
	}
}
