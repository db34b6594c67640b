/*
 * Types out a title and code text character by character while a sound repeats. StartShow calls
 * Reset, strips whole-line "#" comments and starts two coroutines. IShowText writes "Running...",
 * then the bracketed title, then the code. IPlayAudioClip plays the clip until IShowText sets
 * isCodeShowOver. Reset replaces the code Text with a fresh copy of a hidden sample and stops both
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PyCodeShowPanel : MonoBehaviour
    {
        private readonly string RunningTemplate = "Running...";
        private readonly string tittleTemplate1 = "<color=\"#2FD2EBFF\">[</color> ";
        private readonly string tittleTemplate2 = " <color=\"#2FD2EBFF\">]</color>";
        private readonly string cursorTemplate = "<color=\"#31DDF788\">█</color>";


        private Text runningText;
        private Text tittleText;
        private Text codeTextSample;
        private Text codeText;
        private AudioClip codeShowAudioClip;
        private Vector3 AudioPlayPos;
        private char currentChar;
        private StringBuilder runningSB;
        private StringBuilder tittleSB;
        private StringBuilder contentSB;
        private bool isCodeShowOver;



        void Awake()
        {
            Init();
        }

        private void Init()
        {
            runningText = transform.Find("Panel/RunningText").GetComponent<Text>();
            tittleText = transform.Find("Panel/TittleText").GetComponent<Text>();
            codeTextSample = transform.Find("Panel/CodeMask/CodeText").GetComponent<Text>();
            codeTextSample.gameObject.SetActive(false);
            codeShowAudioClip = Resources.Load<AudioClip>("Audio/audio_CodeShow");
            AudioPlayPos = GameObject.Find("UIViewRoot").transform.position;
        }



        public void StartShow(string tittle, string content, float speedPerChar = 0.005f)
        {
            Reset();
            // A space is appended before splitting, and every kept line gets "\n". Together with
            // IShowText stopping one character short, the shown text ends without the final
            // newline. Example: "a\n#x\nb" becomes "a\nb \n" and is typed as "a\nb ".
            content += " ";
            //去除content中所有"#"开头的整行注释
            string[] originalContents = content.Split('\n');
            StringBuilder originalTempSB = new StringBuilder();
            for (int i = 0; i < originalContents.Length; i++)
            {
                if (!(originalContents[i].TrimStart().StartsWith("#")))
                {
                    originalTempSB.Append(originalContents[i]+"\n");
                }
            }
            Debug.LogWarning("PyCodeShowPanel:----->content: " + content);

            StartCoroutine(IShowText(tittle, originalTempSB.ToString(), speedPerChar));
            StartCoroutine(IPlayAudioClip());
        }

        IEnumerator IShowText(string tittle, string content, float speed)
        {
            isCodeShowOver = false;

            runningSB = new StringBuilder();
            tittleSB = new StringBuilder();
            contentSB = new StringBuilder();

            for (int i = 0; i < RunningTemplate.Length; i++)
            {
                currentChar = RunningTemplate[i];
                runningSB.Append(currentChar);

                runningText.text = runningSB.ToString();
                // Each yield returns true, so every typed character waits one frame.
                yield return true;

            }


            for (int i = 0; i < tittle.Length; i++)
            {
                currentChar = tittle[i];
                tittleSB.Append(currentChar);

                // Spaces in the title, like spaces and newlines in the code below, are added
                // without a frame wait and appear together with the next character.
                if (currentChar != ' ')
                {
                    tittleText.text = tittleTemplate1 + tittleSB + tittleTemplate2;
                    yield return true;

                }


            }

            for (int i = 0; i < content.Length - 1; i++)
            {
                currentChar = content[i];
                contentSB.Append(currentChar);

                if (currentChar != ' ' && currentChar != '\n')
                {
                    //显示时，每隔5个字符显示一次光标
                    if (i % 5 == 0)
                    {
                        // The cursor is appended when the character's index in content is a
                        // multiple of 5, counting the unwaited spaces and newlines, so it shows
                        // only on some frames.
                        codeText.text = contentSB.ToString() + cursorTemplate;
                    }
                    else
                    {
                        codeText.text = contentSB.ToString();
                    }

                    //若显示的文本高度接近panel,则启动codetext的contentSizefitter
                    if (shouldEnableContentSizeFitter())
                    {
                        // Once the fitter is on, shouldEnableContentSizeFitter returns false, so
                        // this runs at most once per Reset.
                        codeText.GetComponent<ContentSizeFitter>().enabled = true;
                    }
                    yield return true;
                }

            }

            codeText.text = contentSB.ToString();
            isCodeShowOver = true;


        }

        IEnumerator IPlayAudioClip()
        {
            while (!isCodeShowOver)
            {
                // Plays a one-shot clip at the UIViewRoot position every 0.65 seconds, until the
                // first check after isCodeShowOver becomes true.
                AudioSource.PlayClipAtPoint(codeShowAudioClip, AudioPlayPos);
                yield return new WaitForSeconds(0.65f);
            }
        }

        /// <summary>
        /// True when the fitter is still off and the text's preferred height reaches the parent's
        /// height minus 30; with a parent 400 high, that means a preferred height of 370 or more.
        /// </summary>
        bool shouldEnableContentSizeFitter()
        {
            if(codeText.GetComponent<ContentSizeFitter>().enabled)
            {
                return false;
            }

            //若显示的文本高度大于panel的高度-30,则返回true
            if(codeText.preferredHeight >= codeText.transform.parent.GetComponent<RectTransform>().rect.height-30)
            {
                return true;
            }

            return false;        
            
        }



        public void Reset()
        {
            // A null runningText means Init has not run yet, so it runs here before any field is
            // used.
            if (runningText == null)
            {
                Init();
            }
            runningText.text = "";
            tittleText.text = "";

            if (codeText != null)
            {
                // The old code Text is destroyed and a new copy of the hidden sample takes its
                // place, so the text and the fitter state start from the sample's.
                Destroy(codeText.gameObject);
            }

            GameObject copy = Instantiate(codeTextSample.gameObject, codeTextSample.transform.parent);
            copy.transform.localScale = Vector3.one;
            copy.SetActive(true);
            codeText = copy.GetComponent<Text>();
            codeText.text = "";
            // The sample's parent must carry a ScrollRect; its content is pointed at the new copy.
            copy.transform.parent.GetComponent<ScrollRect>().content = copy.GetComponent<RectTransform>();
            isCodeShowOver = true;

            StopAllCoroutines();

        }




    }
}
