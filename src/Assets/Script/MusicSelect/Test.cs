using UnityEngine;

public class Test : MonoBehaviour
{
    public Renderer testRen;
    public Texture2D testTex;

    // Use this for initialization
    void Start()
    {
		// Makes every clip on this object's animation loop.
		foreach (AnimationState state in animation)
		{
			state.wrapMode = WrapMode.Loop;
		}
    }

    // Update is called once per frame
    void Update()
    {
    }
}
