// Stand-ins for outside code that cannot be had here: Umeng analytics, UniWebView, the ad
// network, and the namespace of Spine that the scripts import without using. None of them
// reaches a network.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    /// <summary>Analytics service stand-in: records the start call, sends nothing.</summary>
    public static class Analytics
    {
        public static readonly List<string> started = new List<string>();
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => started.Add(appKey + "/" + channelId);
    }
}

/// <summary>Spine's namespace: imported by scripts that use none of it.</summary>
namespace Spine.Unity { public static class SpineNamespace { } }

/// <summary>Web view stand-in: Load records the URL, Show marks it shown.</summary>
public class UniWebView : MonoBehaviour
{
    public string url;
    public bool shown;
    public void Load(string url) { this.url = url; Debug.Log("UniWebView.Load " + url); }
    public void Show() { shown = true; }
}

/// <summary>Ad network stand-in: shows nothing and says so.</summary>
public static class AdStandIn
{
    public static int shown;
    public static void ShowPopAd()
    {
        shown++;
        Debug.Log("AD: no ad network here; nothing shown");
    }
}
