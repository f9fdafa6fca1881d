/*
 * Draws one runner note. Type '4' uses texs[1], any other visible type uses texs[0], and the note
 * is tinted for fever or drawn white. DrawMiss only greys the note until the next Draw.
 */
using UnityEngine;

// ランナーのノーツ
public class NoteRun : MonoBehaviour {
	// 0:タップ 1:ロング
	public Texture2D[] texs;
	public Color colorFever = new Color(1f, 0.6f, 0.2f, 1f);
	public Color colorMiss = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	public bool beginTouch;
	public bool needTouch;
	public int swipeDirection;
	public float timeNote;
	public char type;
	public NoteGroupRun noteGroup;
	public bool levelHndled;

	Renderer ren;

	void Awake() {
		ren = renderer;
	}

	public void Draw() {
		// '0' はノーツのない拍
		if (type == '0') {
			ren.enabled = false;
			return;
		}
		ren.enabled = true;
		ren.material.mainTexture = texs[(type == '4') ? 1 : 0];
		ren.material.color = Global.isFever ? colorFever : Color.white;
	}

	public void DrawMiss() {
		ren.material.color = colorMiss;
	}
}
