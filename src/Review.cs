/*
 * Opens the game's store page when openurl is called.
 */
using UnityEngine;

public class Review : MonoBehaviour
{

    string url;
    void Start()
    {

    }

    public void openurl()
    {
        url = "https://play.google.com/store/apps/details?id=com.example.app";
        Application.OpenURL(url);
    }
}
