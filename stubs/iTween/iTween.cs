// Replacement of the iTween plug-in: ValueTo, ScaleFrom and FadeFrom, run as a component on the target's frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeOutCubic, easeOutBack }

	enum Kind { Value, Scale, Fade }

	Kind kind;
	float time, delay, elapsed;
	EaseType ease;
	float from, to;
	Vector3 scaleFrom, scaleTo;
	string onupdate;

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	static iTween Add(GameObject target, Hashtable args, Kind kind) {
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1;
		tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0;
		tween.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		return tween;
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		iTween tween = Add(target, args, Kind.Value);
		tween.from = Convert.ToSingle(args["from"]);
		tween.to = Convert.ToSingle(args["to"]);
		tween.onupdate = (string)args["onupdate"];
	}

	public static void ScaleFrom(GameObject target, Hashtable args) {
		iTween tween = Add(target, args, Kind.Scale);
		Transform t = target.transform;
		tween.scaleTo = t.localScale;
		Vector3 s = t.localScale;
		if (args.Contains("scale")) s = (Vector3)args["scale"];
		// Of the single-axis keys only x is read; iTween also takes y and z, which this stub
		// ignores.
		if (args.Contains("x")) s.x = Convert.ToSingle(args["x"]);
		tween.scaleFrom = t.localScale = s;
	}

	public static void FadeFrom(GameObject target, Hashtable args) {
		iTween tween = Add(target, args, Kind.Fade);
		tween.from = Convert.ToSingle(args["alpha"]);
		// Only the target's own renderer and text mesh fade; iTween's FadeFrom also fades the
		// children unless includechildren is false.
		Renderer ren = target.GetComponent<Renderer>();
		tween.to = ren != null ? ren.material.color.a : 1;
		tween.SetAlpha(tween.from);
	}

	void SetAlpha(float a) {
		Renderer ren = GetComponent<Renderer>();
		if (ren != null) {
			Color c = ren.material.color;
			c.a = a;
			ren.material.color = c;
		}
		TextMesh tm = GetComponent<TextMesh>();
		if (tm != null) tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, a);
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float t = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1;
		float e = Ease(t);
		switch (kind) {
		case Kind.Value:
			gameObject.SendMessage(onupdate, from + (to - from) * e);
			break;
		case Kind.Scale:
			transform.localScale = scaleFrom + (scaleTo - scaleFrom) * e;
			break;
		case Kind.Fade:
			SetAlpha(from + (to - from) * e);
			break;
		}
		if (t >= 1) Destroy(this);
	}

	float Ease(float t) {
		switch (ease) {
		case EaseType.easeOutCubic:
			t -= 1;
			return t * t * t + 1;
		case EaseType.easeOutBack:
			t -= 1;
			return t * t * (2.70158f * t + 1.70158f) + 1;
		default:
			return t;
		}
	}
}
