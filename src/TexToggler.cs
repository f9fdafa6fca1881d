using UnityEngine;

public class TexToggler : MonoBehaviour {
	// どうやっても移動しないので画像に変えるスクリプト
	public Texture2D[] texs;
	Renderer ren;
	// 一列で大丈夫かなー
	int idx = 0;
	float elap = 0;

	// 一個だから一つだけ作っておけ
	float phase1end = 0.15f;

	// Use this for initialization
	void Start () {
		ren = renderer;
		// texs must not be empty, or this index throws.
		ren.material.mainTexture = texs[ idx ];
	}
	
	// Update is called once per frame
	void Update () {
		elap += Time.deltaTime;
		// Steps one texture every 0.15 s, wrapping after the last.
		if( elap >= phase1end ){
			// カウント戻して
			elap = 0;
			// インデックスをあげる
			idx ++;
			if( idx >= texs.Length ){
				idx = 0;
			}
			// 新しい画像を設定
			ren.material.mainTexture = texs[ idx ];
		}
	}
}
