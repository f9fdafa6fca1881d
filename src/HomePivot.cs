using UnityEngine;

public class HomePivot : MonoBehaviour {
	public Camera cameraToUse;
	// Use this for initialization
	void Start () {
		// Top-left screen corner, with z set to the camera distance so the point lands on this
		// object's plane.
		Vector3 tempPos = new Vector3(0, Screen.height, transform.position.z - cameraToUse.transform.position.z);
		tempPos = cameraToUse.ScreenToWorldPoint(tempPos);
		tempPos.x += 0.3f;
		tempPos.y -= 0.3f;
		transform.position = tempPos;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
