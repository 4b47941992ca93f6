/*
 * Plays one random clip through the object's AudioSource after `delay` seconds, adding an
 * AudioSource if none exists, either once at start or on every enable, choosing from a per-team
 * array when basedOnTeam is set.
 */
using UnityEngine;
using System.Collections;
using MEC;
using System.Collections.Generic;

public class playrandomsound : MonoBehaviour
{
	public bool repeatOnEnable = false;
	AudioSource myaudio;
	public AudioClip[] Sounds;
	public bool basedOnTeam;
	public AudioClip[] soundsGER,soundsUSA,soundsRUS,soundsRES,soundsJAP;
	public float delay=0;
	void Awake(){
		if(!gameObject.GetComponent<AudioSource>()){
			gameObject.AddComponent<AudioSource>();
		}
	}
	/// <summary>
	/// OnEnable runs before Start, so with repeatOnEnable the first play comes from here and Start
	/// skips it.
	/// </summary>
	void OnEnable(){
		if(repeatOnEnable){
			Timing.RunCoroutine(PlayRandom());
		}
	}

	void Start ()
	{
		if (!repeatOnEnable) {
			Timing.RunCoroutine(PlayRandom());
		}
	}

	IEnumerator<float> PlayRandom ()
	{
		yield return Timing.WaitForSeconds(delay);
			myaudio = GetComponent<AudioSource>();
		if(basedOnTeam){
			// A TEAM_ID outside 0–4 matches no case, so the clip already on the AudioSource is
			// played.
			switch(PlayerPrefs.GetInt("TEAM_ID", 0)){
				case 0:
					myaudio.clip = soundsGER[Random.Range(0, soundsGER.Length)];
					break;
				case 1:
					myaudio.clip = soundsUSA[Random.Range(0, soundsUSA.Length)];
					break;
				case 2:
					myaudio.clip = soundsRUS[Random.Range(0, soundsRUS.Length)];
					break;
				case 3:
					myaudio.clip = soundsRES[Random.Range(0, soundsRES.Length)];
					break;
				case 4:
					myaudio.clip = soundsJAP[Random.Range(0, soundsJAP.Length)];
					break;
				
			}

		}else{
			myaudio.clip = Sounds[Random.Range(0, Sounds.Length)];
		}
			// Random.value lies in 0–1, so pitch falls between 0.9 and 1.0.
			myaudio.pitch = 0.9f + 0.1f*Random.value;
			myaudio.PlayOneShot(myaudio.clip,1.5f);
	}
}
