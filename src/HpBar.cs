/*
 * SetValue rebuilds the bar's texture each time it is called. Columns left of value × width come
 * from full, and the rest come from empty. The new texture is then assigned to the renderer's
 * material, and the previous one is destroyed.
 */
using UnityEngine;
using System.Security.Cryptography;

public class HpBar : MonoBehaviour {
	
	MeshFilter thisMeshFilter;
	Vector2[] uvSave;
	Texture2D texBar;

	public Texture2D empty;
	public Texture2D full;

	// Use this for initialization
	void Awake () {
		thisMeshFilter = GetComponent<MeshFilter>();
		
		Mesh mesh = thisMeshFilter.mesh;
		uvSave = mesh.uv;
	}
	
	void Start() {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetValue(float value) {

		Vector2[] uvNew = new Vector2[uvSave.Length];

		Debug.Log("Hp Bar: " + value);
		
		if( (empty == null) || (full == null) ){
			return;
		}

		float offset = value; // 0.0~1.0

		Texture2D t = new Texture2D(empty.width, empty.height, TextureFormat.ARGB32, false);

		// For example, a width of 200 and a value of 0.25 give half = 50 and half_ex = 150. full
		// and empty must share width and height for these pixel blocks to cover the new texture
		// exactly.
		int half = Mathf.RoundToInt(full.width * offset);
		int half_ex = empty.width - half;

		Color[] full_clr = full.GetPixels(0, 0, half, full.height);
		Color[] empty_clr = empty.GetPixels(half, 0, half_ex, empty.height);


		Debug.Log("Hp Bar Draw: " + half + "/" + empty.width + "    [ " + offset + "," + half_ex + "]");

		Color[] colors = new Color[(t.width * t.height)];
		int fi = 0;
		int ei = 0;
		// GetPixels returns each block row by row, so walking the output row by row takes pixels
		// from full_clr and empty_clr in the same order.
		for (int i = 0; i < (t.width * t.height); i++) {
			if ((i % t.width) < half) {
				colors[i] = full_clr[fi];
				fi++;
			}
			else {
				colors[i] = empty_clr[ei];
				ei++;
			}
		}

		t.SetPixels(colors);

		t.Compress(true);
		t.Apply();
		// The previous texture is destroyed because each call creates a new one, so textures do
		// not pile up.
		if (texBar != null)
			Destroy(texBar);
		texBar = t;
		renderer.material.mainTexture = t;
	}
}
