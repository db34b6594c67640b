using UnityEngine.UI;

using COMMON;

namespace UI
{
    /// <summary>
    /// The waiting overlay: shows the text the waiting event carries (none for a plain wait);
    /// Waitting closes it.
    /// </summary>
    public class ViewWaitting : UIView
    {
        private void Awake()
        {
            EventMachine.Register(CommonEventID.Event_UIView_Watting, OnWaitting);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Watting, OnWaitting);
        }

        private void OnWaitting(params object[] args)
        {
            transform.Find("Text").GetComponent<Text>().text = args.Length > 0 ? (string)args[0] : "";
        }
    }
}
