using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[AddComponentMenu("UI/SpriteAnimation", 30)]
public class UISpriteAnimation : MonoBehaviour
{
	/// <summary>
	/// Each frame waits 1/FPS seconds, so 5 gives 0.2 s. A value of 0 gives an infinite wait.
	/// </summary>
	public float FPS = 5f;

	/// <summary>
	/// Set this false to make the sprite play in reverse.
	/// </summary>

	public bool Foward = true;

	/// <summary>
	/// If set to true, the animation will start when enabled.
	/// </summary>

	public bool AutoPlay = false;

	/// <summary>
	/// If set to true, action will be looped.
	/// </summary>

	public bool Loop = false;

	/// <summary>
	/// Number of frames in the animation.
	/// </summary>

	public int FrameCount { get { return SpriteFrames.Count; } }

	public List<Sprite> SpriteFrames;

    private Image ImageSource;
    public bool IsPlaying;
	private int mCurFrame;
	private float mDelta = 0f;


	void Awake()
	{
		ImageSource = GetComponent<Image>();
	}

	void OnEnable ()
	{
		if (AutoPlay)
		{
			if (Foward)	Play();
			else		PlayReverse();
		}
	}

	void OnDisable ()
	{
        Stop();
	}

	private void SetSprite(int idx)
	{
        ImageSource.sprite = SpriteFrames[idx];
        // Resizes the rect to each frame's own sprite size.
        ImageSource.SetNativeSize();
    }

	public void Play()
	{
		// If already playing, only the direction changes, and the running coroutine reads it on
		// its next step.
		if (!IsPlaying)
		{
			StopAllCoroutines();
            StartCoroutine(Playing());
		}
		IsPlaying = true;
		Foward = true;
	}

	public void PlayReverse()
	{
		if (!IsPlaying)
		{
			StopAllCoroutines();
            StartCoroutine(Playing());
		}
		IsPlaying = true;
		Foward = false;
	}

    private IEnumerator Playing()
    {
        // With no frames the coroutine ends at once.
        if (FrameCount == 0) yield break;

        do
        {
            /// 暂停播放
            while (!IsPlaying) yield return 0;

            if (mCurFrame >= FrameCount || mCurFrame < 0) mCurFrame = Foward ? 0 : FrameCount - 1;

            SetSprite(mCurFrame);

            yield return new WaitForSeconds(1f / FPS);

            /// 变换帧数，正序倒序
            if (Foward) mCurFrame++;
            else mCurFrame--;

            /// 是否停止动画
            if (mCurFrame >= FrameCount || mCurFrame < 0)
            {
                /// 重播动画
                if (Loop)
                {
                    // Looping restarts at the first frame of the current direction, so reverse
                    // restarts at FrameCount - 1.
                    mCurFrame = Foward ? 0 : FrameCount - 1;
                }
            }
        }
        while (mCurFrame < FrameCount && mCurFrame >= 0);

        // Cleared after the last frame so Play can start a new coroutine.
        IsPlaying = false;
    }

    /// <summary>
    /// Pause the animation.
    /// </summary>

    public void Pause ()
	{
		IsPlaying = false;
	}

	/// <summary>
	/// Stop the animation and reset its frame to the beginning.
	/// </summary>

	public void Stop ()
	{
        StopAllCoroutines();
        // Also runs from OnDisable, so SpriteFrames needs at least one frame then.
        mCurFrame = 0;
		SetSprite(mCurFrame);
        IsPlaying = false;
	}

	/// <summary>
	/// Reset the animation to its first frame and play it.
	/// </summary>
	public void Rewind()
	{
		// Keeps the current direction.
		mCurFrame = 0;
		SetSprite(mCurFrame);

        if (!IsPlaying)
        {
            StopAllCoroutines();
            StartCoroutine(Playing());
            IsPlaying = true;
        }
    }


}
