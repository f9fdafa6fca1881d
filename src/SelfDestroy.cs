using UnityEngine;

public class SelfDestroy : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Removes the object once no camera renders it any more.
	/// </summary>
	void OnBecameInvisible(){
		Destroy(gameObject);
	}
}
