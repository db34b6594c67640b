using System.Collections.Generic;

namespace Internal
{
    /// <summary>
    /// One entry of the server URL table. Extras maps a language (its int value) to the page id
    /// appended for that language.
    /// </summary>
    public class URLInfo
    {
        public string DebugURL;
        public string ReleaseURL;
        public Dictionary<int, string> Extras = new Dictionary<int, string>();

        public URLInfo(string debugURL, string releaseURL)
        {
            DebugURL = debugURL;
            ReleaseURL = releaseURL;
        }
    }
}
