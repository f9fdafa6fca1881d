/*
 * Builds a ring of selectable characters around this object and handles touch selection for
 * MusicSelect, whose mChar holds the shared selection. A tap counts only if a finger begins and
 * ends on the same character. Each frame the parent then turns so that the selected character
 * comes round to face front.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class CharSelect : MonoBehaviour
{
    public Transform[] preChars;
    
	Transform[] chars;
	Quaternion[] charsRotation;
    public AudioClip[] audioClips;
    Camera theCamera;
	MusicSelect musicSelect;
	bool visible = true;
	Dictionary<int, int> dicFingers = new Dictionary<int, int>();
	
	void Awake()
    {
	}
	
	void Start()
	{
		Vector3 pos = transform.position;
		pos.z += 0.9f;
		// With three prefabs the step is 120 degrees. Each character is spawned 0.9 units forward
		// and parented, and the parent then turns one step, so the next character lands a step
		// further round.
		Vector3 rot = new Vector3(0, 360f / preChars.Length, 0);
		Vector3 scl = new Vector3(0.8f, 0.8f, 0.8f);
		chars = new Transform[preChars.Length];
		charsRotation = new Quaternion[preChars.Length];
		for (int i = 0; i < preChars.Length; i++)
		{
			Transform newChar = Instantiate(preChars[i], pos, Quaternion.identity) as Transform;
			chars[i] = newChar;
			newChar.parent = transform;
			newChar.localScale = scl;
			transform.Rotate(rot);
			charsRotation[i] = chars[i].localRotation;
		}
		// Resetting the parent carries all the children back by the total turn, and their spacing
		// is kept.
		transform.rotation = Quaternion.identity;
		
		theCamera = Camera.main;
		musicSelect = Camera.main.GetComponent<MusicSelect>();

		ResetAnim ();
        if (chars[musicSelect.mChar].animation != null)
        {
			chars[musicSelect.mChar].animation.Play();
		}
        PlayCharactorSound(musicSelect.mChar);
				
		chars[0].localRotation = charsRotation[musicSelect.mChar];
		chars[1].localRotation = charsRotation[musicSelect.mChar];
		chars[2].localRotation = charsRotation[musicSelect.mChar];
	}

    void PlayCharactorSound(int charidx)
    {
        if (audioClips[charidx] != null)
        {
			musicSelect.audio.PlayOneShot(audioClips[charidx], 1f);
        }
    }
    
    void Update()
    {
		if (visible != NeedVisible())
		{
			visible = !visible;
			foreach(Transform charac in chars)
			{
				charac.gameObject.SetActiveRecursively(visible);
			}
		}
		
		if (musicSelect.CanUi())
        {
			// While the dialog is open, Update returns here, so the ring also stops turning during
			// those frames.
			if (musicSelect.dialogbox.getIsShow())
			{
				return;
			}
	        if (musicSelect.mModeSelect)
	        {
		        if (Input.touches.Length > 0)
		        {
					var touches = Input.touches;
					foreach(Touch touch in touches)
					{
			            Ray ray = theCamera.ScreenPointToRay(touch.position);
			            RaycastHit hit;
			            int cuchar = -1;
			            if (Physics.Raycast(ray.origin, ray.direction * 10, out hit))
			            {
							for (int i = 0; i < chars.Length; i++)
							{
				                if (hit.transform == chars[i])
				                {
                                    cuchar = i;
									break;
								}
                            }
                        }
                        
						// The entry recorded when the finger began is matched against the
						// character under it now. It is removed whether or not the two match.
						if (touch.phase == TouchPhase.Ended
							|| touch.phase == TouchPhase.Canceled)
						{
							int idx;
							if (dicFingers.TryGetValue(touch.fingerId, out idx))
							{
								if (cuchar == idx)
								{
					                // Tapping a different character selects it and plays its
					                // sound. Tapping the one already selected sets Global.mLane to
					                // 1 and moves on to lane selection.
					                if (musicSelect.mChar != idx)
					                {
										musicSelect.mChar = idx;
                                        
										HndlSelect(true);
                                    }
									else
									{
										Global.mLane = 1;
										musicSelect.HndlLaneSelect();
									}
								}
								
								dicFingers.Remove(touch.fingerId);
							}
						}
						else if (touch.phase == TouchPhase.Began && cuchar >= 0)
						{
							dicFingers[touch.fingerId] = cuchar;
						}
					}
		        }
	        }
        }
		
        {
			// Turns by a fraction of the remaining angle each frame: nine times the frame time,
			// capped at 1, which is about 0.15 at 60 fps. This eases the parent until the
			// direction to the selected character has a yaw of 180 degrees.
			float rt = Time.deltaTime * 9.0f;
			if (rt > 1.0f) rt = 1.0f;
			Transform chr = chars[musicSelect.mChar];
            Vector3 cp = Quaternion.FromToRotation(Vector3.forward, chr.position - transform.position).eulerAngles;
            float tgt = 180.0f - cp.y;
        	transform.Rotate(Vector3.up, tgt * rt);
		}
		
        // Characters without an Animation are forced to face world back every frame, which cancels
        // the parent's turn for them.
        foreach (Transform tf in chars)
        {
            if (tf.animation == null)
            {
                tf.rotation = Quaternion.LookRotation(Vector3.back);
            }
        }
    }
	
	void ResetAnim()
	{
		foreach(Transform tf in chars)
		{
			if (tf.animation != null)
			{
				tf.animation.clip.wrapMode = WrapMode.Once;
                ResetAnim(tf.animation);
			}
		}
	}

	/// <summary>
	/// Rewind, Play, Sample and Stop leave the animation posed on its first frame and stopped.
	/// </summary>
	void ResetAnim(Animation anim)
	{
		anim.Rewind();
        anim.Play();
        anim.Sample();
		anim.Stop();
	}

    public void HndlSelect(bool playSound=false)
	{
		ResetAnim();
        if (chars[musicSelect.mChar].animation != null)
        {
			chars[musicSelect.mChar].animation.Play();
		}
        if (playSound)
        {
            PlayCharactorSound(musicSelect.mChar);
        }
        
		chars[0].localRotation = charsRotation[musicSelect.mChar];
		chars[1].localRotation = charsRotation[musicSelect.mChar];
		chars[2].localRotation = charsRotation[musicSelect.mChar];
	}
    
	bool NeedVisible()
	{
		return musicSelect.mModeSelect || Global.mLane==1;
	}
}
