// Stand-in for Google Universal Analytics' tracker: a hit is built between beginHit and sendHit
// as Measurement Protocol parameters ("t=event&ec=...&cd1=...") and, when sent, kept in SentHits;
// nothing goes over the network.
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;

public class GoogleUniversalAnalytics
{
    public enum HitType { Pageview, Screenview, Event, Transaction, Item, Social, Exception, Timing }

    static readonly Dictionary<HitType, string> s_hitTypeNames = new Dictionary<HitType, string>
    {
        { HitType.Pageview, "pageview" }, { HitType.Screenview, "screenview" }, { HitType.Event, "event" },
        { HitType.Transaction, "transaction" }, { HitType.Item, "item" }, { HitType.Social, "social" },
        { HitType.Exception, "exception" }, { HitType.Timing, "timing" }
    };

    StringBuilder m_hit;

    // Host/test (not the plug-in's): the hits sent, one parameter string each.
    public readonly List<string> SentHits = new List<string>();

    public void beginHit(HitType hitType)
    {
        m_hit = new StringBuilder("t=" + s_hitTypeNames[hitType]);
    }

    public void addEventCategory(string category) { Add("ec", category); }
    public void addEventAction(string action) { Add("ea", action); }
    public void addEventLabel(string label) { Add("el", label); }
    public void addEventValue(int value) { Add("ev", value.ToString()); }
    public void addCustomDimension(int index, string value) { Add("cd" + index, value); }
    public void addCustomMetric(int index, int value) { Add("cm" + index, value.ToString()); }

    public void sendHit()
    {
        if (m_hit == null)
        {
            Debug.LogWarning("GoogleUniversalAnalytics: sendHit without beginHit");
            return;
        }
        SentHits.Add(m_hit.ToString());
        m_hit = null;
    }

    void Add(string name, string value)
    {
        if (m_hit == null)
        {
            Debug.LogWarning("GoogleUniversalAnalytics: " + name + " given outside a hit");
            return;
        }
        m_hit.Append('&').Append(name).Append('=').Append(WebUtility.UrlEncode(value));
    }
}
