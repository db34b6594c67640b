/*
 * Network panel that shows this device's app ID, target IP and SSID, and keeps one list row per
 * entry in the broadcast dictionary. Start takes the BroadcastMessageNode child as a row template,
 * subscribes to three change events and fills the info labels once. The handlers then keep labels
 * and rows current until OnDestroy unsubscribes. Rows are cloned from the template the first time
 * a key appears and are afterwards only updated, shown or hidden, with mTargetIP deciding which
 * row shows its highlight background.
 */
using BRIREREL;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewLANBroadcaster : UITool
    {
        public GameObject InfoNode;

        /// <summary>
        /// Template row; it is cloned for each new key and is never filled itself.
        /// </summary>
        private GameObject mModelItem;
        
        /// <summary>
        /// Rows by broadcast key. Entries are never removed while the panel lives, only hidden, so
        /// a key that comes back reuses its row.
        /// </summary>
        private Dictionary<string, GameObject> mMessageDict = new Dictionary<string, GameObject>();

        /// <summary>
        /// Last known target IP, compared with each message's IP to choose the highlighted row.
        /// </summary>
        private string mTargetIP;

        public override string GetName()
        {
            return "组网";
        }

        public void Start()
        {
            mModelItem = transform.Find("Viewport/Content/BroadcastMessageNode").gameObject;
            BRIRERELConnectionController.Instance().OnBroadcastMessageChanged += OnBroadcastMessageChanged;
            BRIRERELConnectionController.Instance().OnTargetIPChanged += OnTargetIPChanged;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnSSIDChanged;

            string appID = BRIRERELConnectionController.Instance().AppID.ToString();
            mTargetIP = BRIRERELConnectionController.Instance().TargetIP;
            string SSID = BRIRERELNetworkManager.DefaultManager().SSID;

            InfoNode.transform.Find("AppIDValue").GetComponent<Text>().text = appID;
            // Start writes the raw values without the N/A substitution used by the change
            // handlers, so an empty value shows as an empty label here.
            InfoNode.transform.Find("TargetIPValue").GetComponent<Text>().text = mTargetIP;
            InfoNode.transform.Find("SSIDValue").GetComponent<Text>().text = SSID;
        }

        void OnDestroy()
        {
            BRIRERELConnectionController.Instance().OnBroadcastMessageChanged -= OnBroadcastMessageChanged;
            BRIRERELConnectionController.Instance().OnTargetIPChanged -= OnTargetIPChanged;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnSSIDChanged;
            // Only the lookup is cleared here; this method does not destroy the cloned rows.
            mMessageDict.Clear();
        }

        public void OnTargetIPChanged(string obj)
        {
            Text text = InfoNode.transform.Find("TargetIPValue").GetComponent<Text>();
            // Null or empty shows N/A, but mTargetIP still takes the raw value. Existing rows get
            // their highlight recomputed only when a later broadcast passes them through
            // UpdateGameObject.
            if (string.IsNullOrEmpty(obj))
            {
                text.text = "N/A";
            }
            else
            {
                text.text = obj;
            }
            mTargetIP = obj;
        }

        public void OnSSIDChanged(string obj)
        {
            Text text = InfoNode.transform.Find("SSIDValue").GetComponent<Text>();
            if (string.IsNullOrEmpty(obj))
            {
                text.text = "N/A";
            }
            else
            {
                text.text = obj;
            }
        }

        /// <summary>
        /// Synchronizes rows with the incoming dictionary in two passes: first create or refresh
        /// one row per key, then hide rows whose key is absent. Example: rows for A and B exist and
        /// the dictionary holds B and C; B is refreshed, C is cloned and added, and A is hidden.
        /// </summary>
        public void OnBroadcastMessageChanged(Dictionary<string, BRIRERELConnectionController.BRIRERELRobotBroadcastMessage> dict)
        {
            foreach (var item in dict)
            {
                if (mMessageDict.ContainsKey(item.Key))
                {
                    GameObject obj = mMessageDict[item.Key];
                    UpdateGameObject(obj, item.Value);
                    obj.SetActive(true);
                }
                else
                {
                    //Create new message object
                    GameObject obj = GameObject.Instantiate(mModelItem, mModelItem.transform.parent);
                    UpdateGameObject(obj, item.Value);
                    obj.SetActive(true);
                    mMessageDict.Add(item.Key, obj);
                }
            }

            //Disable message object which IP not find in new message dictionary
            foreach (var item in mMessageDict)
            {
                if (!dict.ContainsKey(item.Key))
                {
                    // Only SetActive is called while iterating mMessageDict. Adding or removing
                    // keys inside this loop would throw, because a Dictionary cannot change during
                    // enumeration.
                    mMessageDict[item.Key].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each label is written only if its null check passes; the background is shown only when
        /// this message's IP equals mTargetIP.
        /// </summary>
        private void UpdateGameObject(GameObject obj, BRIRERELConnectionController.BRIRERELRobotBroadcastMessage message)
        {
            Transform parent = obj.transform;
            Text text = parent.Find("IP").GetComponent<Text>();
            if(text != null)
            {
                text.text = message.IP;
            }

            text = parent.Find("AppID").GetComponent<Text>();
            if (text != null)
            {
                text.text = message.AppID.ToString();
            }

            text = parent.Find("MAC").GetComponent<Text>();
            if (text != null)
            {
                text.text = message.MAC;
            }

            text = parent.Find("Pairing").GetComponent<Text>();
            if (text != null)
            {
                text.text = message.IsPairing?"YES":"NO";
            }

            GameObject bg = parent.Find("Bkgnd").gameObject;
            if(bg != null)
            {
                bg.SetActive(mTargetIP == message.IP);
            }

        }
    }
}
