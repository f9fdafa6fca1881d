/*
 * Keeps a front-consumed list of runner notes parented under this object. The first note added
 * fixes the group's type, which stays after notes are removed. GetType hides object.GetType with
 * new, so only calls through a NoteGroupRun reference reach it. When RemoveNote empties the list,
 * the group goes inactive and its hit effect is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

// ランナーのノーツグループ、ロングノーツは一つのグループ
public class NoteGroupRun : MonoBehaviour {
	public bool active = true;
	public List<NoteRun> noteList = new List<NoteRun>();
	public HitFx hitFx;
	public float timeLast;

	char type = '0';

	public new char GetType() {
		return type;
	}

	public void AddNote(NoteRun note) {
		if (noteList.Count == 0) {
			type = note.type;
		}
		noteList.Add(note);
		note.transform.parent = transform;
		timeLast = note.timeNote;
	}

	// 先頭のノーツが終わった
	public void RemoveNote(bool destroy) {
		if (noteList.Count == 0) {
			return;
		}
		NoteRun note = noteList[0];
		noteList.RemoveAt(0);
		if (destroy) {
			DestroyObject(note.gameObject);
		}
		if (noteList.Count == 0) {
			MakeInactive();
		}
	}

	public void MakeInactive() {
		active = false;
		if (hitFx != null) {
			DestroyObject(hitFx.gameObject);
			hitFx = null;
		}
	}
}
