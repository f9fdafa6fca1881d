/*
 * Carries no logic; other scripts reach the booster and attack visuals through these three
 * references.
 */
using UnityEngine;

// キャラのプレハブが持つ部品
public class CharRun : MonoBehaviour {
	public Renderer renBooster;
	public Renderer renAttack;
	public ParticleEmitter emitterBooster;
}
