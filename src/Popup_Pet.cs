/*
 * Plays the shared fade-and-scale open animation when the popup is enabled. Close reverses it and
 * deactivates the object once the scale-out ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ScottGarland;

public class Popup_Pet : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    GameManager GM;
    MyCharacter MC;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
