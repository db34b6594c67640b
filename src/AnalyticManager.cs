using System.Collections.Generic;
using Base.Analytic;
using COMMON;
using UnityEngine;

/// <summary>
/// Hands the analytic events sent on the event bus to the analytics, which send them only once the
/// user agrees to the product-improvement plan.
/// </summary>
public class AnalyticManager : MonoBehaviour
{
    void Awake()
    {
        EventMachine.Register(CommonEventID.Event_Analytic, OnAnalytic);
        EventMachine.Register(CommonEventID.Event_AnalyticEventWithDict, OnAnalyticEventWithDict);
    }

    void OnDestroy()
    {
        EventMachine.Unregister(CommonEventID.Event_Analytic, OnAnalytic);
        EventMachine.Unregister(CommonEventID.Event_AnalyticEventWithDict, OnAnalyticEventWithDict);
    }

    /// <summary>
    /// args: the event id, then in any order a value (sent as "type") and, for a timed event, true
    /// to begin it or false to end it.
    /// </summary>
    void OnAnalytic(params object[] args)
    {
        string eventId = (string)args[0];
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        bool timed = false;
        bool begin = false;
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] is bool)
            {
                timed = true;
                begin = (bool)args[i];
            }
            else if (args[i] != null)
            {
                attributes["type"] = args[i].ToString();
            }
        }

        if (!timed)
        {
            AnalyticTool.Event(eventId, attributes);
        }
        else if (begin)
        {
            AnalyticTool.EventBegin(eventId);
        }
        else
        {
            AnalyticTool.EventEnd(eventId, attributes);
        }
    }

    /// <summary>
    /// args: the event id and its attributes.
    /// </summary>
    void OnAnalyticEventWithDict(params object[] args)
    {
        AnalyticTool.Event((string)args[0], args.Length > 1 ? args[1] as Dictionary<string, string> : null);
    }
}
