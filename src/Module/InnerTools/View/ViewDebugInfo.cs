/*
 * Rebuilds a one-line text overlay every frame from the frame rate and the strings returned by
 * registered delegates. Whenever a view-open event is raised, the overlay moves itself to a fixed
 * sibling index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;
using COMMON;

/// <summary>
/// 用来console应用信息的(没有用到)
/// </summary>

namespace Module.InnerTools.View
{
    public class ViewDebugInfo : U3DSingleton<ViewDebugInfo>
    {
        /// <summary>
        /// 信息列表
        /// </summary>
        List<InfoDelegate> mInfoDelegates = new List<InfoDelegate>();

        /// <summary>
        /// 信息总表
        /// </summary>
        private string mInfoStr;
        private Text mText;

        private void Awake()
        {
            mText = transform.Find("Text").GetComponent<Text>();
            // Registered here and unregistered in OnDestroy with the same handler.
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnOpenNewView);
        }
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnOpenNewView);
        }

        private void Update()
        {
            mInfoStr = "---------------------------INFO-----------------------\t";
            // FPS is 1 divided by the last frame time, so a frame of 0.02 s shows "50.00", wrapped
            // in a red rich-text color tag.
            mInfoStr += "<color=#FF0000>FPS : " + (1f / Time.deltaTime).ToString("F") + "</color>";
            for (int i = 0; i < mInfoDelegates.Count; i++)
            {
                mInfoStr += "\t" + mInfoDelegates[i]();
            }
            mText.text = mInfoStr;
        }

        /// <summary>
        /// 添加新的信息
        /// </summary>
        public void AddInfo(InfoDelegate info)
        {
            // Duplicates are kept and each copy is called every frame; RemoveInfo removes only the
            // first matching entry.
            mInfoDelegates.Add(info);
        }

        public void RemoveInfo(InfoDelegate info)
        {
            mInfoDelegates.Remove(info);
        }

        private void OnOpenNewView(params object[] args)
        {
            transform.SetSiblingIndex(101);
        }

        public delegate string InfoDelegate();
    }
}
