/*
 * Collects analytics events and hands them to a context as statistics, stamping each one with the
 * robot-connected flag. Timed events keep their start in a dictionary keyed by event id. On end,
 * the elapsed fixed time is added as a duration before the event is sent. Start and Stop bracket
 * the context's use by calling its Initialize and Uninitialize. A second type holds twelve device
 * and app descriptors and checks that all of them are filled.
 */
using System.Collections.Generic;
using Internal;
using COMMON;
using System;
using Object = System.Object;  
using UnityEngine;
using Base.Analytic;

public class BRIRERELAnalytics
{
    private BRIRERELAnalyticsContext mAnalyticsContext;

    /// <summary>
    /// Start times, taken from Time.fixedTime, for events opened by EventBegin and not yet closed;
    /// each id holds one start.
    /// </summary>
    private Dictionary<string, float> mEventDict;

    public BRIRERELAnalytics()
    {
        mAnalyticsContext = new BRIRERELAnalyticsContext();
        mEventDict = new Dictionary<string, float>();
    }

    public void Start()
    {
        mAnalyticsContext.Initialize();
    }

    public void Stop()
    {
        mAnalyticsContext.Uninitialize();
    }

    public void Event(string eventId, Dictionary<string, string> attributes = null)
    {
        if (eventId == null || eventId.Length == 0)
        {
            return;
        }
        if (attributes == null)
        {
            attributes = new Dictionary<string, string>();
        }
        // The caller's dictionary is written into, not copied, so a dictionary passed in keeps
        // this key afterwards; the value is "1" when connected and "0" otherwise.
        attributes["__RobotConnectedFlag__"] = (AnalyticTool.RobotConnectedFlag ? 1 : 0).ToString();
        mAnalyticsContext.AddAnalytics(eventId, attributes, BRIRERELAnalyticsType.Statistics);
    }


    public void EventBegin(string eventId)
    {
        if (eventId == null || eventId.Length == 0)
        {
            return;
        }
        {
            // A repeated EventBegin for the same id overwrites the earlier start, so the duration
            // runs from the latest call.
            mEventDict[eventId] = UnityEngine.Time.fixedTime;
        }
    }

    public void EventEnd(string eventId, Dictionary<string, string> attributes = null)
    {
        if (eventId == null || eventId.Length == 0)
        {
            return;
        }
        // An EventEnd with no matching EventBegin sends nothing.
        if (mEventDict.ContainsKey(eventId))
        {
            // Example: a begin at fixed time 10.0 and an end at 12.5 give a duration of 2.5,
            // stored as the float's string.
            float timing = UnityEngine.Time.fixedTime - mEventDict[eventId];
            mEventDict.Remove(eventId);
            if (attributes == null)
            {
                attributes = new Dictionary<string, string>();
            }
            attributes["__RobotConnectedFlag__"] = (AnalyticTool.RobotConnectedFlag ? 1 : 0).ToString();
            attributes["__duration__"] = timing.ToString();
            mAnalyticsContext.AddAnalytics(eventId, attributes, BRIRERELAnalyticsType.Statistics);
        }
    }
}

public class BRIRERELAnalyticsCommonInfo 
{
    public string UUID{ get; set; }

    public string Brand{ get; set; }

    public string Model{ get; set; }

    public string Size{ get; set; }

    public string OSType{ get; set; }

    public string OSVersion{ get; set; }

    public string Token{ get; set; }

    public string Language{ get; set; }

    public string Version{ get; set; }

    public string Country{ get; set; }

    public string CountryCode{ get; set; }

    public string Channel{ get; set; } 

        /// <summary>
        /// Returns true only when every one of the twelve string properties is non-null and
        /// non-empty; a single empty field makes it false.
        /// </summary>
        public bool Valid()
        {
            bool isValid = false;
            return  !(isValid || string.IsNullOrEmpty(UUID) || string.IsNullOrEmpty(Brand) || string.IsNullOrEmpty(Model) || string.IsNullOrEmpty(Size)
                || string.IsNullOrEmpty(OSType) || string.IsNullOrEmpty(OSVersion) || string.IsNullOrEmpty(Token)
                || string.IsNullOrEmpty(Language) || string.IsNullOrEmpty(Version) || string.IsNullOrEmpty(Country)
                || string.IsNullOrEmpty(CountryCode) || string.IsNullOrEmpty(Channel));
        }
}
