/*
 * Android-only helpers that open a Java class and pass it to a callback. The second overload also
 * passes Unity's current activity. The using blocks dispose these objects after the callback
 * returns. On any other platform, both helpers do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class SCUtil
{

   public static void OnAndroidClassCallStatic(string className, Action<AndroidJavaClass> doing)
    {
        if (Application.platform != RuntimePlatform.Android) return;
        using (var child = new AndroidJavaClass (className)) {
            doing (child);
        }
    }

   public static void OnAndroidClassCallStatic(string className ,Action<AndroidJavaClass,AndroidJavaObject> doing)
    {
        if (Application.platform != RuntimePlatform.Android) return;
        using (var player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
            using (var activity = player.GetStatic<AndroidJavaObject> ("currentActivity")) {
                using (var child = new AndroidJavaClass (className)) {
                    doing (child, activity);
                }
            }
        }
    }


}
