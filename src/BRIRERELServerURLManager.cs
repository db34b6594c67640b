/*
 * Looks up server URLs by id in one shared collection and returns their debug or release form. It
 * can also append a language-specific server id as a final path segment.
 */
using System;
using COMMON;
using Internal;

public class BRIRERELServerURLManager
{
    Internal.BRIRERELServerURLCollection mURLCollections = new Internal.BRIRERELServerURLCollection();

    private static readonly BRIRERELServerURLManager serverURLManager = new BRIRERELServerURLManager();

    public static BRIRERELServerURLManager defaultManager()
    {
        return serverURLManager;
    }
    
    public String GetURLString(BRIRERELServerURL url, bool debug = false)
    {
        URLInfo info = mURLCollections.GetURLInfo(url);
        if(info != null)
        {
            if(debug)
            {
                return info.DebugURL;
            }
            else
            {
                return info.ReleaseURL;
            }
        }

        // Null means the id has no entry in the collection.
        return null;
    }

    public String GetURLStringWithLanguage(BRIRERELServerURL url, BRIRERELLanguageType language, bool debug = false)
    {
        String finalURL = null;
        URLInfo info = mURLCollections.GetURLInfo(url);
        if (info != null)
        {
            finalURL = debug ? info.DebugURL : info.ReleaseURL;
            var key = (int)language;
            if(info.Extras.ContainsKey(key))
            {
                var serverID = info.Extras[key];
                // A "/" is added only when the base is non-empty and lacks one; e.g. "api/v1" with
                // id "cn" gives "api/v1/cn", and an empty base gives "cn".
                finalURL = (string.IsNullOrEmpty(finalURL) || finalURL.EndsWith("/")) ? finalURL + serverID : finalURL + "/" + serverID;
                return finalURL;
            }
        }

        // Also reached when the id is known but has no extra for this language, so the base URL
        // alone is not returned.
        return null;
    }
}
