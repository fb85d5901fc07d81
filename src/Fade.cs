/*
 * Animates a screen cover in and out with DOTween: Up drops the body from y above to the local
 * origin and fades both labels in, while Down holds it at the origin, fades the labels out, then
 * slides it to -y and deactivates it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
        public CanvasGroup loadLabel;
        public Text loadLabel2;
        public Transform fadeBody;
        GameManager GM;
        /// <summary>
        /// Vertical offset of the off-screen positions: Up starts at +3000, Down ends at -3000.
        /// </summary>
        float y = 3000;

        void Awake ()
        {
                GM = GameManager.Instance;
        }


        // up
        public void Up ()
        {
                fadeBody.gameObject.SetActive (true);

                // Killing running tweens first lets a call interrupt the other transition instead
                // of both animating the same property.
                loadLabel.DOKill ();
                loadLabel.DOFade (0,0);
                loadLabel.DOFade (1, 1).SetDelay (0.5f);

                loadLabel2.DOKill ();
                loadLabel2.DOFade (0,0);
                loadLabel2.DOFade (1, 1).SetDelay (0.5f);

                fadeBody.DOKill ();
                fadeBody.DOLocalMoveY (y, 0);
                fadeBody.DOLocalMoveY (0, 1).SetDelay (0.5f).OnComplete (delegate {                        
                });
        }

        // down
        public void Down ()
        {
                loadLabel.DOKill ();
                loadLabel.DOFade (1, 0);
                loadLabel.DOFade (0, 0.5f).SetDelay (1.5f);

                loadLabel2.DOKill ();
                loadLabel2.DOFade (1, 0);
                loadLabel2.DOFade (0, 0.5f).SetDelay (1.5f);

                fadeBody.gameObject.SetActive (true);
                fadeBody.DOKill ();
                fadeBody.localPosition = Vector3.zero;
                fadeBody.DOLocalMoveY (-y, 1).SetDelay (2).OnComplete (delegate {
                        fadeBody.gameObject.SetActive (false);
                });
        }
}
