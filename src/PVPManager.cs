/*
 * Client for a PvP web service keyed by the player's game-service id. Each public entry point
 * starts a coroutine that checks reachability, sends one HTTP request to serverUrl plus the id,
 * stores the parsed JSON in a public field and raises an EventManager event for the UI. The user
 * upload fills myUserData, and ConfirmReward later reads its gem amount, so a successful upload
 * must come before confirming. No network raises NotConnected. A transport error or HTTP 400+
 * raises PVP_busy. An empty "{}" body raises PVP_Prepare.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using SA.Common.Pattern;

public class PVPManager : MonoBehaviour
{
    GameManager GM;
    /// <summary>
    /// Set only after a successful outcome upload, to the result that was sent.
    /// </summary>
    public bool Win;
    /// <summary>
    /// Copy of userScore from the latest successful leaderboard load.
    /// </summary>
    public string beforeScore;

    /// <summary>
    /// Replaced with an empty instance on every outcome upload before the response is checked, so
    /// after a failed upload it holds default values.
    /// </summary>
    public pvp_result_data pvpResult;

    /// <summary>
    /// Base address. The user upload appends only the id; the other calls append the id and a path
    /// such as /rival or /leaderboard.
    /// </summary>
    public string serverUrl = "https://play.studio.example/v1/catTower/";
    /// <summary>
    /// Filled from the game-service player on the first request made while that service is
    /// connected. Empty means the id is not yet known.
    /// </summary>
    string userId = string.Empty;
    string userName = string.Empty;
    /// <summary>
    /// Holds the server's reply to the user upload, including the gem and lastRank values used for
    /// the reward check.
    /// </summary>
    public pvp_user_data myUserData = new pvp_user_data();
    /// <summary>
    /// Rival build from the last successful rival request.
    /// </summary>
    public pvp_user_data rivalresult = new pvp_user_data();
    /// <summary>
    /// Latest leaderboard reply, cleared at the start of every leaderboard request.
    /// </summary>
    public pvp_leaderboard_data rankers = new pvp_leaderboard_data();

    void Awake()
    {
        GM = GameManager.Instance;
    }

    /// <summary>
    /// At startup, uploads the build without loading the leaderboard, but only when the network is
    /// reachable and an id is already known or the game service is connected. When the game service
    /// is not connected, nothing is sent and no event is raised.
    /// </summary>
    void Start()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            return;
        }

        if (userId == string.Empty)
        {
            if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                userId = Singleton<UM_GameServiceManager>.Instance.player.PlayerId;
                userName = Singleton<UM_GameServiceManager>.Instance.player.Name;
                SendData(false);
            }
        }
        else
        {
            SendData(false);
        }
    }

    /// <summary>
    /// When afterLoadLeaderboard is true, a successful upload with a non-empty reply chains
    /// straight into GetLeaderboard.
    /// </summary>
    [ContextMenu("Send User Data")]
    public void SendData(bool afterLoadLeaderboard)
    {
        StartCoroutine(SendUserData(afterLoadLeaderboard));
    }

    IEnumerator SendUserData(bool afterLoadLeaderboard)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            yield break;
        }

        // Resolves the id from the game service on first use. If that service is not connected,
        // the coroutine ends without a request or an event.
        if (userId == string.Empty)
        {
            if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                Debug.Log("유저아이디 받는중");
                userId = Singleton<UM_GameServiceManager>.Instance.player.PlayerId;
                userName = Singleton<UM_GameServiceManager>.Instance.player.Name;

                // If the id is still empty, frames are yielded until more than 5 seconds of frame
                // time have passed, and then the request goes ahead with the id as it stands.
                float timer = 0;
                while (userId == string.Empty)
                {
                    if (timer > 5)
                    {
                        Debug.Log("유저아이디 없음");
                        break;
                    }
                    timer += Time.deltaTime;
                    yield return null;
                }

                Debug.Log("유저아이디 :" + userId);
            }
            else
            {
                Debug.Log("게임센터 연결안됨");
                yield break;
            }
        }

        string userdata = userDataOut();
        // Yielding a plain object waits one frame before the request is built.
        yield return userdata;

        // PUT of the JSON build. The accept and x-client-version headers are sent the same way on
        // every call in this class.
        UnityWebRequest www = new UnityWebRequest(serverUrl + userId);
        UploadHandlerRaw uH = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(userdata));
        uH.contentType = "application/json";
        www.uploadHandler = uH;

        www.SetRequestHeader("accept", "application/json; charset=UTF-8");
        www.SetRequestHeader("x-client-version", Application.version);
        www.method = "PUT";
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.Send();

        // Both transport errors and HTTP status 400 or higher count as failure.
        if (www.isError || www.responseCode >= 400)
        {
            Debug.Log(www.error);
            EventManager.TriggerEvent(MyEvent.PVP_busy);
        }
        else
        {
            string data = www.downloadHandler.text;
            // An empty JSON object is treated as the service not being ready: it raises only
            // PVP_Prepare, and the leaderboard is not chained.
            if (data.Equals("{}"))
            {
                EventManager.TriggerEvent(MyEvent.PVP_Prepare);
            }
            else
            {
                Debug.Log("Upload complete!");
                myUserData = JsonUtility.FromJson<pvp_user_data>(data);

                // The reward popup needs gems and a rank that is neither "0" nor empty. For
                // example, gem 50 with lastRank "12" shows it, while gem 50 with lastRank "0" does
                // not.
                if (myUserData.gem > 0 && myUserData.lastRank != "0" && myUserData.lastRank != string.Empty)
                {
                    EventManager.TriggerEvent(MyEvent.PVP_ShowReward);
                }

                if (afterLoadLeaderboard)
                {
                    GetLeaderboard();
                }
            }
        }
    }


    [ContextMenu("Confirm Reward")]
    public void ConfirmReward()
    {
        StartCoroutine(ConfirmRewardCo());
    }

    IEnumerator ConfirmRewardCo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            yield break;
        }

        Debug.Log("리워드 수령");

        // Unlike the upload and rival calls, this request does no id lookup and sends no body.
        UnityWebRequest www = new UnityWebRequest(serverUrl + userId + "/confirm");

        www.SetRequestHeader("accept", "application/json; charset=UTF-8");
        www.SetRequestHeader("x-client-version", Application.version);
        www.method = "PUT";
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.Send();

        if (www.isError || www.responseCode >= 400)
        {
            Debug.Log(www.error);
            EventManager.TriggerEvent(MyEvent.PVP_busy);
        }
        else
        {
            Debug.Log("reward complete!");

            // Credits the gem count from the last upload reply, so it depends on SendUserData
            // having already filled myUserData.
            GM.AddGem(myUserData.gem);
            EventManager.TriggerEvent(MyEvent.PVP_RewardComplete);
        }
    }

    [ContextMenu("Send Win")]
    public void SendResultWin()
    {
        StartCoroutine(SendResultCo(true));
    }

    [ContextMenu("Send Lose")]
    public void SendResultLose()
    {
        StartCoroutine(SendResultCo(false));
    }

    IEnumerator SendResultCo(bool isWin)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            yield break;
        }

        Debug.Log("결과 전송");

        UnityWebRequest www = new UnityWebRequest(serverUrl + userId + "/outcome");

        // The outcome goes as a form field, "1" for a win and "0" for a loss, wrapped in a raw
        // upload handler with the form-encoded content type.
        WWWForm data = new WWWForm();
        if (isWin)
        {
            data.AddField("outcome", "1");
        }
        else
        {
            data.AddField("outcome", "0");
        }

        UploadHandlerRaw uH = new UploadHandlerRaw(data.data);
        uH.contentType = "application/x-www-form-urlencoded";
        www.uploadHandler = uH;

        www.SetRequestHeader("accept", "application/json; charset=UTF-8");
        www.SetRequestHeader("x-client-version", Application.version);
        www.method = "PUT";
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.Send();

        pvpResult = new pvp_result_data();

        if (www.isError || www.responseCode >= 400)
        {
            Debug.Log(www.error);
            EventManager.TriggerEvent(MyEvent.PVP_busy);
        }
        else
        {
            Debug.Log("send result complete!");
            // Yielding the download handler waits one frame before the body is read.
            yield return www.downloadHandler;

            string responseText = www.downloadHandler.text;
            if (responseText.Equals("{}"))
            {
                EventManager.TriggerEvent(MyEvent.PVP_Prepare);
            }
            else
            {
                pvpResult = JsonUtility.FromJson<pvp_result_data>(www.downloadHandler.text);
                // Win is updated together with pvpResult just before PVP_Result fires, so
                // listeners read matching values.
                Win = isWin;
                EventManager.TriggerEvent(MyEvent.PVP_Result);
            }
        }
    }

    [ContextMenu("Request Rival")]
    public void RequestRival()
    {
        StartCoroutine(RequestRivalCo());
    }

    /// <summary>
    /// Serialises the local build to JSON: eight mastery points each for attack, defense and skill,
    /// the three ascend levels, the cosmetic ids and the indices of equipped pets. Reply-only
    /// fields such as gem stay at their defaults.
    /// </summary>
    string userDataOut()
    {
        Debug.Log("유저데이터 보내기");
        pvp_user_data userData = new pvp_user_data();
        userData.name = userName;

        userData.mastery_atk = new int[8];
        userData.mastery_def = new int[8];
        userData.mastery_skill = new int[8];
        // Indexes 0 to 7, so each Mastery_Point array needs at least 8 entries.
        for (int i = 0; i < 8; i++)
        {
            userData.mastery_atk[i] = GM.Mastery_Point(SkillType.Damage)[i];
            userData.mastery_def[i] = GM.Mastery_Point(SkillType.Defense)[i];
            userData.mastery_skill[i] = GM.Mastery_Point(SkillType.Skill)[i];
        }

        userData.Lv_atk = GM.Ascend_Atk_Lv;
        userData.Lv_def = GM.Ascend_Armor_Lv;
        userData.Lv_skill = GM.Ascend_Skill_Lv;

        userData.Cos_Helmet = GM.Helmet;
        userData.Cos_Tail = GM.Tail;
        userData.Cos_Aura = GM.Aura;

        userData.pet = new List<int>();
        // Stores indices, not flags. For example, Pets {false, true, true} gives pet [1, 2].
        for (int i = 0; i < GM.Pets.Length; i++)
        {
            if (GM.Pets[i])
            {
                userData.pet.Add(i);
            }
        }

        return JsonUtility.ToJson(userData);
    }

    IEnumerator RequestRivalCo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            yield break;
        }

        // Resolves the id the same way as the user upload, with the same 5-second wait.
        if (userId == string.Empty)
        {
            if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                Debug.Log("유저아이디 받는중");
                userId = Singleton<UM_GameServiceManager>.Instance.player.PlayerId;
                userName = Singleton<UM_GameServiceManager>.Instance.player.Name;

                float timer = 0;
                while (userId == string.Empty)
                {
                    if (timer > 5)
                    {
                        Debug.Log("유저아이디 없음");
                        break;
                    }
                    timer += Time.deltaTime;
                    yield return null;
                }

                Debug.Log("유저아이디 :" + userId);
            }
            else
            {
                Debug.Log("게임센터 연결안됨");
                yield break;
            }
        }

        string userdata = userDataOut();
        yield return userdata;

        // Sends the same build JSON as the user upload, but to /rival.
        UnityWebRequest www = new UnityWebRequest(serverUrl + userId + "/rival");
        UploadHandlerRaw uH = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(userdata));
        uH.contentType = "application/json";
        www.uploadHandler = uH;

        www.SetRequestHeader("accept", "application/json; charset=UTF-8");
        www.SetRequestHeader("x-client-version", Application.version);
        www.method = "PUT";
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.Send();

        if (www.isError || www.responseCode >= 400)
        {
            Debug.Log(www.error);
            // A rival failure raises PVP_LoadRivalFail before the shared PVP_busy event.
            EventManager.TriggerEvent(MyEvent.PVP_LoadRivalFail);
            EventManager.TriggerEvent(MyEvent.PVP_busy);
        }
        else
        {
            Debug.Log("request rival complete!");

            string data = www.downloadHandler.text;
            if (data.Equals("{}"))
            {
                EventManager.TriggerEvent(MyEvent.PVP_Prepare);
            }
            else
            {
                rivalresult = new pvp_user_data();
                rivalresult = JsonUtility.FromJson<pvp_user_data>(data);
                EventManager.TriggerEvent(MyEvent.PVP_LoadRival);
            }
        }
    }


    [ContextMenu("Get Leaderboard")]
    public void GetLeaderboard()
    {
        StartCoroutine(GetLeaderboardCo());
    }

    IEnumerator GetLeaderboardCo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            EventManager.TriggerEvent(MyEvent.NotConnected);
            yield break;
        }

        if (userId == string.Empty)
        {
            if (Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                Debug.Log("유저아이디 받는중");
                userId = Singleton<UM_GameServiceManager>.Instance.player.PlayerId;
                userName = Singleton<UM_GameServiceManager>.Instance.player.Name;

                float timer = 0;
                while (userId == string.Empty)
                {
                    if (timer > 5)
                    {
                        Debug.Log("유저아이디 없음");
                        break;
                    }
                    timer += Time.deltaTime;
                    yield return null;
                }

                Debug.Log("유저아이디 :" + userId);
            }
            else
            {
                Debug.Log("게임센터 연결안됨");
                yield break;
            }
        }

        // A GET with no body. The player id in the path lets the reply include this player's own
        // rank and record.
        UnityWebRequest www = new UnityWebRequest(serverUrl + userId + "/leaderboard");

        www.SetRequestHeader("accept", "application/json; charset=UTF-8");
        www.SetRequestHeader("x-client-version", Application.version);
        www.method = "GET";
        www.downloadHandler = new DownloadHandlerBuffer();
        // Cleared before the request, so while waiting and after a failure it holds an empty
        // instance.
        rankers = new pvp_leaderboard_data();
        yield return www.Send();

        if (www.isError || www.responseCode >= 400)
        {
            Debug.Log(www.error);
            EventManager.TriggerEvent(MyEvent.PVP_busy);
        }
        else
        {
            Debug.Log("Load Leaderboard complete!");
            yield return www.downloadHandler;

            string data = www.downloadHandler.text;
            if (data.Equals("{}"))
            {
                EventManager.TriggerEvent(MyEvent.PVP_Prepare);
            }
            else
            {
                rankers = JsonUtility.FromJson<pvp_leaderboard_data>(data);
                // Kept separately so the score from this load is still available after rankers is
                // replaced by a later load.
                beforeScore = rankers.userScore;
                EventManager.TriggerEvent(MyEvent.PVP_Leaderboard);
            }
        }
    }



    /// <summary>
    /// Serializable so JsonUtility can fill it; field names must match the JSON keys of the
    /// leaderboard reply.
    /// </summary>
    [System.Serializable]
    public class pvp_leaderboard_data
    {
        public pvp_rank_data[] topRankers;
        public string userRank;
        public string userPercentile;
        public pvp_record_data userRecord;
        public double resetTimestamp;
        public string userScore;
    }

    [System.Serializable]
    public class pvp_rank_data
    {
        public string rank;
        public string name;
        public string score;
    }

    [System.Serializable]
    public class pvp_record_data
    {
        public int winningStreak;
        public int winning;
        public int losing;
    }

    /// <summary>
    /// Used both as the uploaded build and as the parsed reply for the user and rival calls. In
    /// this class, gem, lastRank, score and pvpLimit are filled only from server replies.
    /// </summary>
    [System.Serializable]
    public class pvp_user_data
    {
        public string name;

        public int[] mastery_atk;
        public int[] mastery_def;
        public int[] mastery_skill;

        public int Lv_atk;
        public int Lv_def;
        public int Lv_skill;

        public int Cos_Helmet;
        public int Cos_Tail;
        public int Cos_Aura;

        public List<int> pet;
        public int gem;
        public string lastRank;
        public string score;
        public int pvpLimit;
    }

    /// <summary>
    /// Parsed outcome reply carrying the updated score, the win and loss record, and pvpLimit.
    /// </summary>
    [System.Serializable]
    public class pvp_result_data
    {
        public string score;
        public int winningStreak;
        public int winning;
        public int losing;
        public int pvpLimit;
    }
}
