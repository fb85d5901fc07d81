/*
 * Each time it is enabled, shows a sprite picked at random from Images.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomImage : MonoBehaviour {
    public Image target;

    public Sprite[] Images;

    void OnEnable()
    {
        target.sprite = Images[Random.Range(0, Images.Length)];
    }
}
