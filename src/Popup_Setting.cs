/*
 * Drives the settings popup. Each frame it turns the battery-save, effects and music flags on
 * GameManager into sprites, and its buttons toggle the two sound flags. It also offers cloud
 * backup through Google Play saved games. Save uploads the JSON stored under DataJson as a
 * snapshot, and Load opens the saved-games UI, writes the chosen snapshot back to DataJson,
 * reloads and restarts at the Intro scene. The save and load handlers remove themselves from their
 * event on entry, so each one runs once per request.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SA.Common.Pattern;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_Setting : MonoBehaviour
{

    public Image bg;
    public Transform popup;
    GameManager GM;

    public GameObject cloudsavebtn;
    public GameObject cloudloadbtn;

    public Text ver;

    public Sprite music_on;
    public Sprite music_off;
    public Sprite fx_on;
    public Sprite fx_off;
    public Sprite save_on;
    public Sprite save_off;

    public Image savebt;
    public Image music;
    public Image fx;

	public Texture2D Screenshot;	

    void Awake()
    {
        GM = GameManager.Instance;
    }

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
        // Refreshed on every opening from the build's version string.
        ver.text = "Ver." + Application.version;
    }

    void LateUpdate()
    {
        // Sprites are set each frame rather than on toggle, so changes made from anywhere show
        // while the popup is open.
        if (GM.isSaveBattery)
        {
            savebt.sprite = save_on;
        }
        else
        {
            savebt.sprite = save_off;
        }

        if (GM.FxOn)
        {
            fx.sprite = fx_on;
        }
        else
        {
            fx.sprite = fx_off;
        }

        if (GM.BgmOn)
        {
            music.sprite = music_on;
        }
        else
        {
            music.sprite = music_off;
        }
    }

    public void SoundOnOff(bool isBGM)
    {
        if (isBGM)
        {
            GM.BgmOn = !GM.BgmOn;
        }
        else
        {
            GM.FxOn = !GM.FxOn;
        }

        // SetVol runs after the flag flip so the new on or off state takes effect right away.
        GM.SetVol();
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

    #region google Save
    public void Save()
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            // The handler is subscribed and then called directly; because it unsubscribes first
            // thing, a later raise of this event does not run it again for this request.
            GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
            MNP.ShowPreloader("Cat Tower", "Saving to Cloud");
            ActionNewGameSaveRequest();
        }
        else
        {
            MNPopup myPopup = new MNPopup("Google Play", "Not Connected");
            myPopup.AddAction("Ok", () =>
            {
                    return;
            });
            myPopup.AddDismissListener(() =>
            {
                Debug.Log("dismiss listener");
            });
            myPopup.Show();
            // When not connected, the popup explains why and a connection attempt starts; nothing
            // is saved, so the player must press save again once connected.
            Singleton<GooglePlayConnection>.Instance.Connect();
            return;
        }


    }

    /// <summary>
    /// Confirmation step: only the Yes action reaches Save, and No just closes the dialog.
    /// </summary>
    public void AskSave()
    {
        MNPopup myPopup = new MNPopup("WARNING", LocalizeManager.Instance.translate("cloud_overwrite"));
        myPopup.AddAction("No", () =>
        {
            Debug.Log("close");
        });
        myPopup.AddAction("Yes", () =>
        {
            Save();
        });
        myPopup.Show();
    }

    public void Load()
    {
        // Subscribed before the saved-games UI opens so the chosen snapshot's result is caught;
        // the handler removes itself when it runs.
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
        Singleton<GooglePlaySavedGamesManager>.Instance.ShowSavedGamesUI("Saved Data", 1, true, true);
    }

    private void closeUI()
    {
        // Removes itself from the UI-closed event before hiding the preloader, so it runs once per
        // subscription.
        GooglePlaySavedGamesManager.ActionGameSaveUIClosed -= closeUI;
        MNP.HidePreloader();
    }

    private void ActionNewGameSaveRequest()
    {
        GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
        Debug.Log("New  Game Save Requested, Creating newsave..");

        // A fixed snapshot name, so every save targets the same cloud slot.
        string id = "CatTower_BackUP";

        var now = System.DateTime.Now;
        // Local time formatted as month/day/year then 24-hour time, used as the snapshot's visible
        // description.
        string description = now.ToString("MM/dd/yyyy H:mm:ss");

        // Subscribed before the snapshot is created so the upload result reaches
        // ActionGameSaveResult.
        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;

        Debug.Log(id);

        // GM.Save runs first; the snapshot then carries whatever string is stored under DataJson
        // at that point, or an empty string if the key is absent.
        GM.Save();

        {
            string saveJson = ObscuredPrefs.GetString("DataJson", string.Empty);
            Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot(id, description, Screenshot, saveJson, 0);
        }


    }

    private void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
    {
        MNP.HidePreloader();
        Debug.Log("ActionGameSaveLoaded: " + result.Message);
        GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
        if (result.IsSucceeded)
        {
            // The cloud string replaces local DataJson before GM.Load, so the load reads the
            // restored data.
            ObscuredPrefs.SetString("DataJson", result.Snapshot.stringData);

            GM.Load();
            Debug.Log("로드 완료");

            MNPopup myPopup = new MNPopup("LOAD", "COMPLETE");
            myPopup.AddAction("Ok", () =>
            {
                // Restarting from the Intro scene on Ok rebuilds the scenes with the loaded state.
                SceneManager.LoadScene("Intro");
            });
            myPopup.AddDismissListener(() =>
            {
                Debug.Log("dismiss listener");
            });
            myPopup.Show();

            return;
        }
        else
        {
            MNP.HidePreloader();
            MNPopup myPopup = new MNPopup("LOAD", "Failed");
            myPopup.AddAction("Ok", () =>
            {
                Debug.Log("Ok action callback");
            });
            myPopup.AddDismissListener(() =>
            {
                Debug.Log("dismiss listener");
            });
            myPopup.Show();
        }
    }

    private void ActionGameSaveResult(GP_SpanshotLoadResult result)
    {
        // Unsubscribed before handling so one save request produces one result popup.
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;

        Debug.Log("ActionGameSaveResult:" + result.Message);
        MNP.HidePreloader();
        if (result.IsSucceeded)
        {
            Debug.Log("Games Saved: " + result.Snapshot.meta.Title);
            MNPopup myPopup = new MNPopup("SAVE", "COMPLETE");
            myPopup.AddAction("Ok", () =>
            {
                Debug.Log("Ok action callback");
            });
            myPopup.AddDismissListener(() =>
            {
                Debug.Log("dismiss listener");
            });
            myPopup.Show();
        }
        else
        {
            Debug.Log("Games Save Failed");
            MNPopup myPopup = new MNPopup("SAVE", "Failed");
            myPopup.AddAction("Ok", () =>
            {
                Debug.Log("Ok action callback");
            });
            myPopup.AddDismissListener(() =>
            {
                Debug.Log("dismiss listener");
            });
            myPopup.Show();
        }

    }

    /// <summary>
    /// Conflict resolution keeps the snapshot with the later LastModifiedTimestamp. For example,
    /// current 100 and conflicting 200 resolves to the conflicting one; on equal times the current
    /// snapshot wins.
    /// </summary>
    private void ActionConflict(GP_SnapshotConflict result)
    {
        Debug.Log("Conflict Detected:");

        GP_Snapshot currentSnapshot = result.Snapshot;
        GP_Snapshot conflictingSnapshot = result.ConflictingSnapshot;

        GP_Snapshot resolvedSnapshot = currentSnapshot;
        if (currentSnapshot.meta.LastModifiedTimestamp < conflictingSnapshot.meta.LastModifiedTimestamp)
        {
            resolvedSnapshot = conflictingSnapshot;
        }

        result.Resolve(resolvedSnapshot);
    }
    #endregion
}
