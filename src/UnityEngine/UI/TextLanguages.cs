/*
 * Keeps a Text component showing the localized string for m_Key and re-applies it whenever the
 * shared language listener fires. Awake fills the text and subscribes ChangeLanguages, and
 * OnDestroy removes that subscription. When a usable callback is registered, it replaces the
 * default text and font update.
 */
using System;

namespace UnityEngine.UI
{
	public class TextLanguages : MonoBehaviour
	{
		[SerializeField]
		public string m_Key = string.Empty;

		private Action mChangeCallback;

		private Text mText;

		public string Key
		{
			set
			{
				m_Key = value;
				GetComponent<Text>().text = COMMON.Languages.GetTextByKey(m_Key);
			}
		}

		public void SetChangeCallback(Action callback)
		{
			mChangeCallback = callback;
			// Callbacks with no target, such as static methods, are skipped, as are targets whose
			// ToString gives "null", which is how a destroyed Unity object reports itself.
			if (mChangeCallback != null && mChangeCallback.Target != null && mChangeCallback.Target.ToString() != "null")
			{
				mChangeCallback();
			}
		}

		private void Awake()
		{
			mText = GetComponent<Text>();
			ChangeLanguages();
			COMMON.Languages.mListener = (Action)Delegate.Combine(COMMON.Languages.mListener, new Action(ChangeLanguages));
		}

		private void OnDestroy()
		{
			COMMON.Languages.mListener = (Action)Delegate.Remove(COMMON.Languages.mListener, new Action(ChangeLanguages));
		}

		private void ChangeLanguages()
		{
			if (mChangeCallback != null && mChangeCallback.Target != null && mChangeCallback.Target.ToString() != "null")
			{
				mChangeCallback();
			}
			else
			{
				GetComponent<Text>().text = COMMON.Languages.GetTextByKey(m_Key);
				GetComponent<Text>().font = COMMON.Languages.GetCurrentFont(GetComponent<Text>().font);
			}
			// The layout is rebuilt at once so that content-sized parents match the new text.
			LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
		}
	}
}
