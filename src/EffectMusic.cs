/*
 * Singleton whose Audio property fetches the object's AudioSource on first use and caches it.
 */
using Base.TOOL;
using UnityEngine;

public class EffectMusic : U3DSingleton<EffectMusic>
{
	AudioSource mAudio;
	AudioSource Audio
	{
		get
		{
			if (mAudio == null)
				mAudio = GetComponent<AudioSource> ();
			return mAudio;
		}
	}

	string mCurrMusicName;
	public static void Play(string name)
	{
    }
}
