/*
 * Loads the scene named by SceneName synchronously as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadSceneNormal : MonoBehaviour {
    public string SceneName;
    void Start() {
        SceneManager.LoadScene (SceneName);
    }
}
