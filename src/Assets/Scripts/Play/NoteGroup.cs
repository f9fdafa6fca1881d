/*
 * Keeps a time-ordered run of notes parented under this object and consumes them from the front.
 * Emptying the list through RemoveNote clears active and destroys the hit effect. timeLast is the
 * timeNote of the last note added.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoteGroup : MonoBehaviour
{
	public bool active = true;
	public bool held;
	public List<Note> noteList = new List<Note>();
	public HitFx hitFx;
	public float timeLast;

	public void AddNote(Note note)
	{
		noteList.Add(note);
		note.transform.parent = transform;
		timeLast = note.timeNote;
	}

	public void RemoveNote(bool destroy)
	{
		if (noteList.Count == 0)
			return;
		Note note = noteList[0];
		noteList.RemoveAt(0);
		if (destroy)
			DestroyObject(note.gameObject);
		if (noteList.Count == 0)
			MakeInactive();
	}

	public void MakeInactive()
	{
		active = false;
		if (hitFx != null) {
			DestroyObject(hitFx.gameObject);
			hitFx = null;
		}
	}

	// ロングノーツの頭を取ったら押しっぱなしの見た目
	public void DrawAll()
	{
		// held is set before redrawing so that each Note.Draw sees it and switches to texture 4.
		held = true;
		foreach (Note note in noteList)
			note.Draw();
	}

	public bool IsFirstNote(Note note)
	{
		return noteList.Count > 0 && noteList[0] == note;
	}
}
