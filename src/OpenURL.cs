/*
 * Opens the inspector-set url through Application.OpenURL whenever openurl is invoked.
 */
using UnityEngine;
public class OpenURL : MonoBehaviour
{
    public string url;
    void Start()
    {
    }
    public void openurl()
    {
        Application.OpenURL(url);
    }
}
