/*
 * Initialises the native core on start and, once its callback fires, asynchronously loads build
 * index 1 as the only scene.
 */
using UnityEngine;
using NativeComm.callback;
using NativeComm.core;
using System.Collections;
using System.Collections.Generic;
using nlib;
using UnityEngine.SceneManagement;

public class InitCore : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	    Debug.Log("Init Core...");
        nlib.GCore.get().initCore(() =>
	    {
	         // The coroutine is started by its string name, so renaming LoadSceneAsync would break
	         // this call.
	         StartCoroutine("LoadSceneAsync");
	    });
    }

    IEnumerator LoadSceneAsync()
    {
        Debug.Log("LoadSceneAsync...");
        AsyncOperation async = SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
        yield return async;
    }
}
