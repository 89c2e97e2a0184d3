/*
 * Unity component that runs a single countdown coroutine and calls the stored callback when it
 * ends. Starting a new countdown stops the running one. The callback fires only if expireTime
 * still matches the value that coroutine started with.
 */
using UnityEngine;
using System.Collections;
using System;

public class VIPTimer : MonoBehaviour {
    private bool coroutineRunning;
    private long expireTime;
    private IEnumerator coroutine;
    private Action callback;    

    public void SetCallback(Action callback){
        this.callback = callback;
    }
    public void UpdateExpireTime(long expireTime){
        StartTimer(expireTime);
    }

    public void StartTimer(long expireTime){
        if(coroutineRunning){
            StopCoroutine(coroutine);
        }
        this.expireTime = expireTime;
        coroutine = Countdown(expireTime, callback);
        StartCoroutine(coroutine);
    }

    private IEnumerator Countdown(long expireTime, Action callback){
        coroutineRunning = true;
        yield return new WaitForSeconds(expireTime);
        if(callback != null && this.expireTime == expireTime){
            callback();
        }
        coroutineRunning = false;
    }
}
