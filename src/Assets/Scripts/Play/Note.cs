/*
 * Draws one note by choosing a texture from its type character and tinting it orange in fever or
 * white otherwise. When the note's group is held, the held texture overrides the type. DrawMiss
 * and DrawHitMulti only change the tint, and the next Draw restores it.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
	// 0:tap 1:long/slide 2:hold 3:multi 4:held
	public Texture2D[] texs;
	public Color colorFever = new Color(1f, 0.6f, 0.2f, 1f);
	public Color colorMiss = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color colorHitMulti = new Color(1f, 0.4f, 0.4f, 1f);

	public int track;
	public char type;
	public int swipeDirection;
	public int count;
	public char sound;
	public bool beginTouch;
	public bool endTouch;
	public NoteGroup noteGroup;
	public float timeNote;

	Renderer ren;

	void Awake()
	{
		ren = renderer;
	}

	void Start()
	{
		Draw();
	}

	public void Draw()
	{
		int idx;
		// Only '9', '8' and '1' have their own textures, so any other type, for example '5', falls
		// to texs[1].
		switch (type) {
		case '9':
			idx = 2;
			break;
		case '8':
			idx = 3;
			break;
		case '1':
			idx = 0;
			break;
		default:
			idx = 1;
			break;
		}
		if (noteGroup != null && noteGroup.held)
			idx = 4;
		ren.material.mainTexture = texs[idx];
		ren.material.color = Global.isFever ? colorFever : Color.white;
	}

	public void DrawMiss()
	{
		ren.material.color = colorMiss;
	}

	public void DrawHitMulti()
	{
		ren.material.color = colorHitMulti;
	}
}
