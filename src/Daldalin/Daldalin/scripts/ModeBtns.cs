/*
 * Places the lane button group at the screen's left edge and refreshes each button's look on
 * request.
 */
using UnityEngine;

public class ModeBtns : MonoBehaviour
{
	void Start () {
		Camera cam = Camera.main;
		// Screen point (0,0) at this object's camera depth gives the world-space bottom-left
		// corner; only y is kept from before.
		Vector3 screenPosition = new Vector3(0f, 0f, transform.position.z - cam.transform.position.z);
		screenPosition = cam.ScreenToWorldPoint(screenPosition);
		screenPosition.y = transform.position.y;
		transform.position = screenPosition;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Redraw() {
		foreach (Transform obj in transform) {
			ModeBtn modeBtn = obj.GetComponent<ModeBtn>();
			modeBtn.SetNormalTex();
		}
	}
}
