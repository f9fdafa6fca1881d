/*
 * Lane panel that rests at alpha 0.1. Outside fever, Draw starts a 0.2-second fade that Update
 * runs from full alpha back down to 0.1. During fever, Draw sets full alpha directly. HndlTouch
 * counts held presses and switches boardHit between its hit and fade states.
 */
using UnityEngine;

public class Board : MonoBehaviour {
	// どうでもいいパネルな感じ
	// フィーバー見せるかねー
	public int track;

	public BoardHit boardHit;

	// ヒット数で状態が変わる系
	int touchCount;

	Renderer ren;

	int phase = -1;
	const float phase1end = 0.2f;

	float elap;

	Color color = new Color( 1 , 1 , 1 , 1 );

	void Awake(){
		ren = renderer;
	}

	void Start(){
		DrawNormal();
	}

	void Update(){
		if( phase >= 0 ){
			elap += Time.deltaTime;
			if( elap >= phase1end ){
				// きゅうりゅう
				phase = -1;
				// ノーマルコ
				DrawNormal();
				return;
			}
			// Alpha falls linearly from 1 toward 0.1; at elap 0.1 it is 1 - 0.9*0.5 = 0.55.
			color.a = 1 - 0.9f * elap / phase1end;
			ren.material.color = color;
		}
	}
	
	private void HndlTouch( bool on ){
		// 押下数カウント系
		touchCount += ( on )? 1 : -1;
		if( touchCount > 0 ){
			// ヒット表示
			boardHit.DrawHit();
		} else {
			boardHit.DrawFade();
		}
	}

	public void Draw(){
		// ターンテーブル
		// 色変化
		if( Global.isFever ){
			// フィーバー中は常時表示
			color.a = 1;
			ren.material.color = color;
		} else {
			phase = 0;
			elap = 0;
		}
	}

	// ノートの来ないところ
	private void DrawNormal(){
		color.a = 0.1f;
		ren.material.color = color;
	}
}
