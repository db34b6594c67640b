/*
 * Plays a random segment of this object's timeline when a left click or touch hits the collider
 * named "Time_robot". Each segment is a start and end time in seconds. The coroutine seeks to the
 * start, plays, and pauses once the director time reaches the end. A flag drops clicks while a
 * segment is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace Module.Menu.View
{
    /// <summary>
    /// 主菜单timeline动画
    /// </summary>
    public class AutoDirector : MonoBehaviour
    {
        struct clip { 
            public float start;
            public float end;
            public clip(float s, float e)
            {
                start = s;
                end= e;
            }
        }

        /// <summary>
        /// Start and end times in seconds on the director's timeline. If an end is not greater than
        /// its start, the wait loop exits at once and the segment pauses immediately.
        /// </summary>
        clip[] mAnimClips = new clip[] {
            new clip(0,3),
            new clip(4.17f,7),
            new clip(8,12.5f),
            new clip(13,15.5f),
            new clip(18,18.3f)
        };

        PlayableDirector mPlayableDirector;
        
        bool isPlaying = false;
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if(Camera.main==null) return;
                // Without a hit, hit stays default and its collider is null, which the next line
                // checks.
                RaycastHit hit; Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit); //射线检测
                if (hit.collider == null) return;

                if (hit.collider.gameObject.name == "Time_robot")
                {
                    // Random.Range with int arguments excludes the upper bound, so indices run
                    // from 0 to 4 across the five segments.
                    clip curClip = mAnimClips[Random.Range(0, mAnimClips.Length)];

                    StartCoroutine(PlayTimelineClip(curClip.start, curClip.end));
                }
            }
        }

        IEnumerator PlayTimelineClip(double start,double end)
        {
            // A click during playback is dropped, not queued.
            if (isPlaying)
                yield break;
            isPlaying = true;
            if (mPlayableDirector == null)
            {
                // The director is fetched on first use and cached.
                mPlayableDirector = GetComponent<PlayableDirector>();
            }
            mPlayableDirector.time = start;
            mPlayableDirector.Play();
            while (mPlayableDirector.time < end)
            {
                yield return null;
            }
            mPlayableDirector.Pause();
            isPlaying = false;
        }
    }
}
