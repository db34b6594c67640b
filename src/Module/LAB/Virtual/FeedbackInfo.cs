/*
 * Carries the app version, firmware version, device model and OS that the feedback page asks for,
 * serialized to JSON with all four starting empty.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Module.LAB.Virtual
{
	public class FeedbackInfo
	{
		[JsonProperty] public string appVersion;
		[JsonProperty] public string firmwareVersion;
		[JsonProperty] public string deviceModule;
		[JsonProperty] public string osType;

		public FeedbackInfo()
		{
			appVersion = "";
			firmwareVersion = "";
			deviceModule = "";
			osType = "";
		}
    }
}
