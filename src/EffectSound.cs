/*
 * CreateSound spawns the prefab Resources/Audio/<name>; each spawned object destroys itself once
 * its AudioSource stops playing.
 */
using UnityEngine;

public class EffectSound : MonoBehaviour
{
	AudioSource mAudio;

	#region CreateEffect
	public static void CreateSound (string name, float volume = 1.0f)
	{
		Instantiate (Resources.Load<GameObject> ("Audio/" + name));
	}

	#endregion

	void Awake ()
	{
		mAudio = GetComponent<AudioSource> ();
	}	
	// Update is called once per frame
	void Update ()
	{
		// This also fires on the first frame if the source was not set to play on awake.
		if (!mAudio.isPlaying)
			Destroy (gameObject);
	}
}
