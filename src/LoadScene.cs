/*
 * Loads SceneName asynchronously with activation held back, fills the gage image while loading and
 * then up to full, and only after that lets the scene activate.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class LoadScene : MonoBehaviour {
    public string SceneName;
    
	public Image gage;
    AsyncOperation async;

    void Start() {
		async = SceneManager.LoadSceneAsync (SceneName);
		async.allowSceneActivation = false;
		StartCoroutine (Load ());
	}

	IEnumerator Load() {
		float l = 0;
		// With activation held, progress stops near 0.9, hence the 0.89 limit; the gauge gains at
		// most 0.01 per frame, and only while progress stays ahead of it.
		while (async.progress < 0.89f)
		{
			if (async.progress >= l) {
				l += 0.01f;
			}
			if (gage != null) {
				gage.fillAmount = l;
			}
			yield return null;
		}
		while (l<1) {
			l += 0.01f;
			if (gage != null) {
				gage.fillAmount = l;
			}
			yield return null;
		}
		System.GC.Collect ();
		async.allowSceneActivation = true;
	}
}
