/*
 * Turns a mesh into a multi-touch button. Each frame it raycasts every touch, tracks fingers that
 * began on the mesh, and shows the pressed texture while any of those fingers is over it.
 * Subclasses change the behaviour through HndlPress, IsEnabled and SetNormalTex.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshBtn : MonoBehaviour
{
	public Texture2D[]			texs;

	protected Texture2D			texNormal;
	private Renderer			ren;
	public Camera				cameraToUse;
	
	/// <summary>
	/// Maps the ids of fingers that began on this button to whether each finger is over it now.
	/// </summary>
	private Dictionary<int, bool>dicFingers = new Dictionary<int, bool>();

	private void Awake()
	{
		ren = renderer;
		SetNormalTex();
	}
	
	// Use this for initialization
	protected void Start () {
	
	}
	
	// Update is called once per frame
	protected void Update () {
		if (!IsEnabled())
			return;
		
		Touch[] touches = Input.touches;

		foreach (Touch touch in touches)
		{
			bool fOver = false;
			RaycastHit rayHit;
			Ray ray = cameraToUse.ScreenPointToRay(touch.position);
			if (Physics.Raycast(ray.origin, ray.direction * 10, out rayHit)) {
				if (rayHit.transform == transform)
					fOver = true;
			}

			if (touch.phase == TouchPhase.Began) {
				if (fOver) {
					dicFingers.Add(touch.fingerId, fOver);
					ShowTex();
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				if (dicFingers.ContainsKey(touch.fingerId)) {
					dicFingers.Remove(touch.fingerId);	
					if (fOver)
						HndlPress();
					ShowTex();
				}
			}
			else if (dicFingers.ContainsKey(touch.fingerId)) {
				dicFingers[touch.fingerId] = fOver;
				ShowTex();
			}
		}
	}
	
	public virtual void SetNormalTex() {
		texNormal = texs[0];
		ShowTex();
	}
	
	protected virtual void HndlPress() {
	}
	
	protected void ShowTex() {
		bool fPress = false;
		foreach(KeyValuePair<int, bool> kv in dicFingers) {
			if (kv.Value) {
				fPress = true;
				break;
			}
		}

		// texs[0] is the default normal look and texs[1] the pressed look.
		ren.material.mainTexture = fPress ? texs[1] : texNormal;
	}
	
	protected virtual bool IsEnabled() {
		return true;
	}
}
