/*
 * When the context is initialized, each AddAnalytics call builds one form and starts one HTTP
 * service at the table's base address plus the upload path. The form holds the event id, the
 * type's name, the attributes as JSON, the device id, the app version and the current UTC seconds.
 * Each started service stays in mServices until its completion handler removes and destroys it, or
 * until Uninitialize destroys all that remain. Items sent before Initialize or after Uninitialize
 * are dropped, not queued.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using ValnoRex;

namespace Internal
{
    /// <summary>
    /// Uploads analytics items to the maker's analytics server (a path under the URL table's base
    /// address), one form POST per item, while initialized.
    /// </summary>
    public class BRIRERELAnalyticsContext
    {
        private const string kUploadPath = "/api/analytics/upload";

        private bool mInitialized;
        private readonly List<BRIRERELHttpService> mServices = new List<BRIRERELHttpService>();

        public void Initialize()
        {
            mInitialized = true;
        }

        public void Uninitialize()
        {
            mInitialized = false;
            // Iterates over a copy, so any removal from mServices during the loop cannot break the
            // enumeration.
            foreach (BRIRERELHttpService service in mServices.ToArray())
            {
                service.Destroy();
            }
            mServices.Clear();
        }

        public void AddAnalytics(string eventId, Dictionary<string, string> attributes, BRIRERELAnalyticsType type)
        {
            if (!mInitialized)
            {
                return;
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["event"] = eventId;
            param["type"] = type.ToString();
            // The whole attribute map goes into one form field as a JSON string; a null map is
            // sent as the text "null".
            param["attributes"] = JsonConvert.SerializeObject(attributes);
            param["uuid"] = SystemInfo.deviceUniqueIdentifier;
            param["app_version"] = Application.version;
            param["time"] = BRIRERELHelper.UTCTimeFrom1970InSeconds().ToString();

            BRIRERELHttpService service = new BRIRERELHttpService(BRIRERELServerURLCollection.BaseURL + kUploadPath);
            service.SendParams = param;
            service.Tag = eventId;
            // The service is subscribed and listed before Start, so the completion handler always
            // finds it in the list to remove.
            service.OnHttpCompleted += OnUploadCompleted;
            mServices.Add(service);
            service.Start();
        }

        private void OnUploadCompleted(BRIRERELHttpService service, BRIRERELHttpError error, string message)
        {
            if (error != BRIRERELHttpError.None)
            {
                Debug.Log("BRIRERELAnalytics: upload of " + service.Tag + " failed: " + error + " " + message);
            }
            // The service is removed and destroyed whether or not the upload failed; a failed item
            // is only logged and never retried.
            mServices.Remove(service);
            service.Destroy();
        }
    }
}
