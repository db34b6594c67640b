using UnityEngine;
using UnityEngine.UI;

using BRIREREL.Features;
using COMMON;
using UI;

namespace Module.Setting.View
{
    /// <summary>
    /// The current language's bulletins (named by their GUID), newest first. Each one shown is
    /// marked read, so the settings screen's badge drops.
    /// </summary>
    public class ViewBulletin : UIView
    {
        private void Awake()
        {
            Transform template = transform.Find("List/Item");
            foreach (BRIRERELBulletin bulletin in BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType))
            {
                GameObject item = Instantiate(template.gameObject, template.parent);
                item.name = bulletin.GUID;
                item.transform.Find("Title").GetComponent<Text>().text = bulletin.Title;
                item.transform.Find("Content").GetComponent<Text>().text = bulletin.Content;
                item.SetActive(true);
                BRIRERELBulletinManager.DefaultManager().SetHasRead(bulletin);
            }
        }

        public void OnClickClose()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Bulletin);
        }
    }
}
