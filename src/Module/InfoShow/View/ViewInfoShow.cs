/*
 * Shows one prompt dialog for a numbered prompt slot and removes it with a short tween. Each
 * instance takes its ID from the shared COMMON.InfoShow.CurrentInfoShowID counter in Awake. It
 * then reacts only to Event_UIView_InfoShow broadcasts whose trailing ID argument matches,
 * choosing between a short text layout, a long-text layout and a multi-choice list. DestroySelf
 * decrements that same counter and asks COMMON.InfoShow to close the prompt once the counter
 * reaches -1 or below. Robot control is locked by an event sent in Awake and released by the
 * matching event in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InfoShow.View
{
    public class ViewInfoShow : MonoBehaviour
    {
        /// <summary>
        /// Slot number copied from the shared counter in Awake; OnInfoShow ignores any payload
        /// whose ID argument differs from it.
        /// </summary>
        public int ID;

        /// <summary>
        /// Threshold in summed font advance units, as measured by CalculateLengthOfText, above
        /// which a message uses the LongContent layout; a message measuring exactly 7800 still uses
        /// the short layout because the test is &lt;=.
        /// </summary>
        const int MAX_LEN = 7800;
        /// <summary>
        /// Static, so every instance shares it: set in Awake, cleared in OnDestroy and read through
        /// IsExit.
        /// </summary>
        private static bool mIsExist = false;

        public static bool IsExit { get { return mIsExist; } }

        /// <summary>
        /// Reads and writes the title label of the short layout only; the long layout has its own
        /// title label under LongContent.
        /// </summary>
        public string Title
        {
            get
            {
                return transform.Find("BackGroundCopy/Title").GetComponent<Text>().text;
            }
            set
            {
                transform.Find("BackGroundCopy/Title").GetComponent<Text>().text = value;
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Info
        {
            get
            {
                return transform.Find("BackGround/ContentText").GetComponent<Text>().text;
            }
            set
            {
                transform.Find("BackGround/ContentText").GetComponent<Text>().text = value;
            }
        }

        /// <summary>
        /// The ID must be taken here, before any show event arrives, so this view binds to the
        /// counter value current at its creation. The robot lock sent here is paired with the
        /// unlock in OnDestroy, so it lasts as long as the component does.
        /// </summary>
        void Awake()
        {
            ID = COMMON.InfoShow.CurrentInfoShowID;
            EventMachine.Register(CommonEventID.Event_UIView_InfoShow, OnInfoShow);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnCreateUIView);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, true);

            mIsExist = true;
        }

        void OnDestroy()
        {
            // Unregistering with the same handlers stops the event machine from calling into this
            // object after it is destroyed.
            EventMachine.Unregister(CommonEventID.Event_UIView_InfoShow, OnInfoShow);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnCreateUIView);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, false);

            mIsExist = false;
        }

        public void DestroySelf()
        {
            Button[] buttons;
            buttons = GetComponentsInChildren<Button>();
            
            // Disabling every child button first stops a second click from starting another close
            // while the 0.1 second tween runs.
            foreach (var v in buttons)
            {
                v.interactable = false;
            }
            // Killing tweens already running on the RectTransform keeps an earlier scale tween
            // from competing with the closing one.
            GetComponent<RectTransform>().DOKill();
            GetComponent<CanvasGroup>().DOFade(0.2f, 0.1f);
            // The fade to 0.2 alpha and the scale to 0.4 run in parallel for 0.1 seconds; only the
            // completion of the scale tween finishes the close.
            GetComponent<RectTransform>().DOScale(0.4f, 0.1f).OnComplete(() =>
            {
                // The decrement and destroy wait for the tween, so the counter still counts this
                // prompt until it has visually gone. With a single prompt open the counter goes
                // from 0 to -1, which triggers ClosePrompt.
                COMMON.InfoShow.CurrentInfoShowID--;
                Destroy(gameObject);
                if (COMMON.InfoShow.CurrentInfoShowID <= -1)
                {
                    COMMON.InfoShow.ClosePrompt();
                }
            }).SetEase(Ease.OutSine);
        }

        //显示信息
        private void OnInfoShow(params object[] args)
        {
            // The args layout depends on the prompt type. Normal puts the target ID at index 5,
            // Select at 7, and MultiSelect at 8.
            PromptType promptType = (PromptType)args[0];

            if (promptType == PromptType.Normal)
            {
                if ((int)args[5] != ID)
                {
                    return;
                }

                // Makes the dialog fully opaque through its CanvasGroup before filling it in.
                transform.GetComponent<CanvasGroup>().alpha = 1;

                // Normal argument layout: 0 prompt type, 1 message, 2 OK callback, 3 title, 4 OK
                // button label.
                string message = (string)args[1];
                Action okAction = (Action)args[2];
                string title = (string)args[3];
                string okButtonName = (string)args[4];

                // The message is measured with the short layout's font. Up to MAX_LEN it goes into
                // the auto-sized BackGround box; beyond that it goes into the LongContent panel.
                if (CalculateLengthOfText(message) <= MAX_LEN)
                {
                    // Short layout: BackGround holds the sized text and BackGroundCopy holds the
                    // title and the single-button Panel. SelectPanel, MultiSelect and LongContent
                    // are hidden so that only one layout shows.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/Panel").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(false);
                    //多选
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(false); 

                    Info = (string)args[1];
                    if (okAction != null)
                    {
                        transform.Find("BackGroundCopy/Panel/OKButton").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            okAction();
                        });
                    }
                    //自定义标题
                    if ((string)args[3] != "")
                    {
                        Title = (string)args[3];
                    }
                    //自定义确定按钮文字
                    if ((string)args[4] != "")
                    {
                        transform.Find("BackGroundCopy/Panel/OKButton/Text").GetComponent<Text>().text = (string)args[4];
                    }
                    //重置尺寸
                    transform.Find("BackGround").GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    // Together with the SetLayoutVertical call above, this immediate rebuild makes
                    // BackGround's sizeDelta reflect the new text in this same frame.
                    // BackGroundCopy is then given that size so the title and buttons frame the
                    // text. Without the rebuild, the copy would take the size from before the text
                    // changed.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BackGround").GetComponent<RectTransform>());
                    transform.Find("BackGroundCopy").GetComponent<RectTransform>().sizeDelta = transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta;
                }
                else
                {
                    // Long layout: BackGroundCopy is hidden and LongContent supplies its own
                    // title, text and OK panel, while BackGround stays active.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(false);
                    //多选
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(true);

                    transform.Find("LongContent/Panel").gameObject.SetActive(true);
                    transform.Find("LongContent/SelectPanel").gameObject.SetActive(false);

                    // Unlike the short path, a null or empty title, message or label here leaves
                    // the existing text in place.
                    Transform longContentTrans = transform.Find("LongContent");
                    //自定义标题
                    if (!string.IsNullOrEmpty(title))
                    {
                        longContentTrans.Find("Title").GetComponent<Text>().text = title;
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        longContentTrans.Find("ContentTextRect/ContentText").GetComponent<Text>().text = message;
                    }
                    //自定义确定按钮文字
                    if (!string.IsNullOrEmpty(okButtonName))
                    {
                        longContentTrans.Find("Panel/OKButton/Text").GetComponent<Text>().text = okButtonName;
                    }
                    if (okAction != null)
                    {
                        longContentTrans.Find("Panel/OKButton").GetComponent<Button>().onClick.AddListener(()=>
                        {
                            okAction();
                        });
                    }
                }
            }
            else if (promptType == PromptType.Select)
            {
                if ((int)args[7] != ID)
                {
                    return;
                }

                transform.GetComponent<CanvasGroup>().alpha = 1;

                // Select argument layout: 0 prompt type, 1 message, 2 OK callback, 3 cancel
                // callback, 4 title, 5 cancel label, 6 OK label.
                string message = (string)args[1];
                Action okAction = (Action)args[2];
                Action cancleAction = (Action)args[3];
                string title = (string)args[4];
                string cancleButtonName = (string)args[5];
                string okButtonName = (string)args[6];

                if (CalculateLengthOfText(message) <= MAX_LEN)
                {
                    // Same short layout as Normal, but with the two-button SelectPanel shown in
                    // place of the single-button Panel.
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy/Panel").gameObject.SetActive(false);
                    transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(true);
                    //多选
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(false); 

                    Info = (string)args[1];
                    if (okAction != null)
                    {
                        transform.Find("BackGroundCopy/SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            okAction();
                        });
                    }
                    if (cancleAction != null)
                    {
                        transform.Find("BackGroundCopy/SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            cancleAction();
                        });
                    }
                    //自定义标题
                    if ((string)args[4] != "")
                    {
                        Title = (string)args[4];
                    }
                    //自定义取消按钮文字
                    if ((string)args[5] != "")
                    {
                        transform.Find("BackGroundCopy/SelectPanel/CancelButton/Text").GetComponent<Text>().text = (string)args[5];
                    }
                    //自定义确定按钮文字
                    if ((string)args[6] != "")
                    {
                        transform.Find("BackGroundCopy/SelectPanel/OKButton/Text").GetComponent<Text>().text = (string)args[6];
                    }

                    //重置尺寸
                    transform.Find("BackGround").GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BackGround").GetComponent<RectTransform>());
                    // Sizes the frame to the rebuilt text box, as in the Normal branch.
                    transform.Find("BackGroundCopy").GetComponent<RectTransform>().sizeDelta = transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta;
                }
                else
                {
                    transform.Find("BackGround").gameObject.SetActive(true);
                    transform.Find("BackGroundCopy").gameObject.SetActive(false);
                    //多选
                    transform.Find("MultiSelect").gameObject.SetActive(false);
                    transform.Find("LongContent").gameObject.SetActive(true);

                    // Long layout with the two-button SelectPanel in place of the single OK Panel.
                    transform.Find("LongContent/Panel").gameObject.SetActive(false);
                    transform.Find("LongContent/SelectPanel").gameObject.SetActive(true);

                    Transform longContentTrans = transform.Find("LongContent");
                    //自定义标题
                    if (!string.IsNullOrEmpty(title))
                    {
                        longContentTrans.Find("Title").GetComponent<Text>().text = title;
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        longContentTrans.Find("ContentTextRect/ContentText").GetComponent<Text>().text = message;
                    }
                    //自定义确定按钮文字
                    if (!string.IsNullOrEmpty(okButtonName))
                    {
                        longContentTrans.Find("SelectPanel/OKButton/Text").GetComponent<Text>().text = okButtonName;
                    }
                    //自定义取消按钮文字
                    if (!string.IsNullOrEmpty(cancleButtonName))
                    {
                        longContentTrans.Find("SelectPanel/CancelButton/Text").GetComponent<Text>().text = cancleButtonName;
                    }
                    if (okAction != null)
                    {
                        longContentTrans.Find("SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(()=>
                        {
                            okAction();
                        });
                    }
                    if (cancleAction != null)
                    {
                        longContentTrans.Find("SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(()=>
                        {
                            cancleAction();
                        });
                    }

                }
            }
            else if (promptType == PromptType.MultiSelect)
            {
                if ((int)args[8] != ID)
                {
                    return;
                }

                // MultiSelect argument layout: 1 option texts, 2 initially selected index, 3 OK
                // callback taking the chosen index, 4 cancel callback, 5 title, 6 cancel label, 7
                // OK label.
                List<string> selectInfoList = (List<string>)args[1];
                int selectIndex = (int)args[2];
                Action<int> okAction = (Action<int>)args[3];
                Action cancelAction = (Action)args[4];
                string title = (string)args[5];
                string cancelButtonName = (string)args[6];
                string okButtonName = (string)args[7];

                // Hides BackGround, both panels under BackGroundCopy and LongContent, leaving the
                // MultiSelect list as the visible content.
                transform.Find("BackGround").gameObject.SetActive(false);
                transform.Find("BackGroundCopy/Panel").gameObject.SetActive(false);
                transform.Find("BackGroundCopy/SelectPanel").gameObject.SetActive(false);
                //多选
                transform.Find("MultiSelect").gameObject.SetActive(true);
                transform.Find("LongContent").gameObject.SetActive(false); 

                Transform content = transform.Find("MultiSelect/Scroll View/Viewport/Content");
                // Cell is a template child. Each option gets an active clone named "Cell" plus its
                // index, and the OK handler later finds the clones by that exact name, so names
                // and indices must stay aligned with selectInfoList.
                GameObject cell = content.Find("Cell").gameObject;
                for (int i = 0; i < selectInfoList.Count; i++)
                {
                    GameObject go = GameObject.Instantiate(cell, content);
                    go.SetActive(true);
                    go.transform.Find("Text").GetComponent<Text>().text = selectInfoList[i];
                    go.name = "Cell" + i;
                    // Only the clone at selectIndex starts on, so an index outside 0..Count-1
                    // leaves every option off. The Selected child mirrors the toggle state both
                    // here and in the listener below.
                    if (i != selectIndex)
                    {
                        go.GetComponent<Toggle>().isOn = false;
                        go.transform.Find("Selected").gameObject.SetActive(false);
                    }
                    else
                    {
                        go.GetComponent<Toggle>().isOn = true;
                        go.transform.Find("Selected").gameObject.SetActive(true);
                    }

                    go.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
                    {
                        go.transform.Find("Selected").gameObject.SetActive(value);
                    });
                }

                // Unlike the other branches, the title and button labels are written even when
                // empty.
                transform.Find("MultiSelect/Title").GetComponent<Text>().text = title;
                transform.Find("MultiSelect/SelectPanel/OKButton/Text").GetComponent<Text>().text = okButtonName;
                transform.Find("MultiSelect/SelectPanel/CancelButton/Text").GetComponent<Text>().text = cancelButtonName;

                transform.Find("MultiSelect/SelectPanel/OKButton").GetComponent<Button>().onClick.AddListener(() =>
                {

                    // Passes the index of the first toggled-on cell in list order; if no cell is
                    // on, okAction is not called.
                    for (int i = 0; i < selectInfoList.Count; i++)
                    {
                        if (content.Find("Cell" + i).GetComponent<Toggle>().isOn)
                        {
                            if (okAction != null)
                            {
                                okAction(i);
                            }
                            break;
                        }
                    }
                });
                transform.Find("MultiSelect/SelectPanel/CancelButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (cancelAction != null)
                    {
                        cancelAction();
                    }
                });


                // Scroll offset that brings the preselected option into view. The formula uses
                // rows of 100 units with 12-unit gaps and does not scroll for four or fewer
                // options. height is the full offset: with 10 options it is 6*100 + 5*12 + 38 =
                // 698.
                float ts, height, speeds;
                ts = selectInfoList.Count;

                height = (ts - 4) * 100 + (ts - 5) * 12 + 38;

                speeds = 0;
                // The first option or a short list stays at the top. An index among the last three
                // uses the full offset, for example index 8 of 10 gives 698. Any other index uses
                // index*100 + (index-1)*12 + 2, for example index 3 gives 300 + 24 + 2 = 326.
                if (selectIndex == 0 || ts <= 4)
                {
                    speeds = 0;
                }
                else if (selectIndex >= (ts - 3))
                {
                    speeds = height;
                }
                else
                {
                    speeds = selectIndex * 100 + (selectIndex - 1) * 12 + 2;
                }
                RectTransform rt = content.GetComponent<RectTransform>();
                Vector2 v3 = rt.anchoredPosition;
                rt.anchoredPosition = new Vector2(v3.x, speeds);
            }
        }

        //计算文字总长度
        private int CalculateLengthOfText(string message)
        {
            // Sums each character's advance width in the ContentText font at its size and style,
            // so the result is a width rather than a character count; for example, 300 characters
            // of advance 26 give exactly 7800.
            int totalLength = 0;
            Text t = transform.Find("BackGround/ContentText").GetComponent<Text>();
            Font f = t.font;
            // The glyphs are requested into the font texture first, so that GetCharacterInfo can
            // find them; lookups for characters missing from the texture fail.
            f.RequestCharactersInTexture(message, t.fontSize, t.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();

            char[] arr = message.ToCharArray();

            foreach (char c in arr)
            {
                f.GetCharacterInfo(c, out characterInfo, t.fontSize);
                totalLength += characterInfo.advance;
            }
            Debug.Log("CalculateLengthOfText---->:totalLength:" + totalLength);
            return totalLength;
        }

        private void OnCreateUIView(params object[] args)
        {
            // When another UI view opens, moving this prompt's parent to the last sibling makes it
            // draw above that view under Unity UI sibling ordering.
            if (transform != null && transform.parent != null)
            {
                transform.parent.SetAsLastSibling();
            }
        }

        private void OnLogicStateChange(params object[] args)
        {
            // Entering any logic state closes the prompt, whatever this instance's ID is.
            COMMON.InfoShow.ClosePrompt();
        }
    }
}
