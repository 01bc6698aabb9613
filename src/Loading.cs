/*
 * Loads the scene named in Global.g_loadingLevelInfo in the background while a slider shows
 * progress. The scene is switched in only once the shown value reaches 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//读取小游戏中的场景，直接调用SceneManager的API也是可以的
public class Loading : MonoBehaviour//监听进度条的
{
    public GameObject processBar;      //进度条
    private AsyncOperation async;
    private uint _nowProgress;
    // Use this for initialization
    void Start()
    {
        _nowProgress = 0;
        StartCoroutine(loadScene());
    }

    IEnumerator loadScene()
    {
        async = SceneManager.LoadSceneAsync(Global.g_loadingLevelInfo.m_gmName);
        async.allowSceneActivation = false;
        yield return async;
    }

    void Update()
    {
        if (async == null)
        {
            return;
        }

        Debug.Log(async.progress*100);
        uint progress;
        // With activation held back, Unity's load progress stops at 0.9, so any value from 0.9 up
        // counts as finished. For example, 0.45 gives a target of 45.
        if (async.progress < 0.9f)
        {
            progress = (uint)(async.progress * 100);
        }
        else
        {
            progress = 100;
        }
        if (_nowProgress < progress)
        {
            // The shown value rises by at most 1 per frame, so the bar takes at least 100 frames
            // to fill.
            ++_nowProgress;
        }

        processBar.GetComponent<Slider>().value = _nowProgress / 100.0f;
        //关键代码，allowSceneActivation的意思是：false时加载完不会立即切换
        //progress只会达到0.9不会是1，这应该是个Bug,所以progress达到0.9认为它是completed
        if (_nowProgress == 100)//加载完毕
        {
            // Activation is released only when the shown value, not the raw progress, reaches 100.
            async.allowSceneActivation = true;
        }
    }
}
