/*
 * Cycles a label through the Nodes strings with next and previous calls, wrapping at both ends.
 * With no LanguagesNodes, the child named Text shows the raw string. Otherwise a TextLanguages
 * component added in Start gets the key at the same index, so LanguagesNodes needs at least as
 * many entries as Nodes, and Start must run before OnButtonSelect.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/ButtonSelect", 30)]
    public class ButtonSelect : MonoBehaviour
    {
        public int mCurrSelect = 0;
        [SerializeField]
        private List<string> Nodes = new List<string>();

        [SerializeField]
        private List<string> LanguagesNodes = new List<string>();


        TextLanguages _textLanguages;

        public string Select
        {
            get { return Nodes[mCurrSelect]; }
        }

        private void Awake()
        {
            Text text = transform.Find("Text").GetComponent<Text>();
            text.text = Nodes[mCurrSelect];
        }
        private void Start()
        {
            if (LanguagesNodes.Count != 0)
            {
                _textLanguages = transform.Find("Text").gameObject.AddComponent<TextLanguages>();
                _textLanguages.Key = LanguagesNodes[mCurrSelect];
            }
        }

        public void OnButtonSelect(bool next)
        {
            mCurrSelect += next ? 1 : -1;
            // With three nodes, stepping forward from 2 gives 3, which wraps to 0; stepping back
            // from 0 gives -1, which wraps to 2.
            mCurrSelect = mCurrSelect >= Nodes.Count ? 0 : mCurrSelect;
            mCurrSelect = mCurrSelect < 0 ? Nodes.Count - 1 : mCurrSelect;
            if (LanguagesNodes.Count == 0)
            {
                Text text = transform.Find("Text").GetComponent<Text>();
                text.text = Nodes[mCurrSelect];
            }
            else
            {
                _textLanguages.Key = LanguagesNodes[mCurrSelect];
            }
        }
    }
}
