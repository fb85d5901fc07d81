/*
 * Each time the object is enabled, fills localized names and descriptions for the eight skills of
 * the mastery category picked by Type. It replaces "%%" in each description with the current
 * percentage and, while the skill is below its cap, a green gain hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mastery_Value : MonoBehaviour
{
    public m_type Type;
    public Text totallvLabel;
    public Text[] lv;
    public GameObject[] lvLock;//레벨 제한 영역 잠금
    public GameObject[] sel;
    public GameObject[] sel0;
    public Sprite[] icon;
    public string[] skillName;
    public string[] skillDesc;
    GameManager GM;
    /// <summary>
    /// Level caps by skill index. A skill at or above its cap gets no green hint.
    /// </summary>
    int[] LvLimit = new int[] { 5, 5, 5, 5, 5, 5, 1, 1 };
    void Awake()
    {
        GM = GameManager.Instance;
        // Awake runs before OnEnable, so these eight slots exist before init indexes them
        // alongside LvLimit.
        skillName = new string[8];
        skillDesc = new string[8];
    }
    void OnEnable()
    {
        init();
    }
    public void init()
    {
        int part = (int)Type;
        for (int i = 0; i < skillName.Length; ++i)
        {
            skillName[i] = LocalizeManager.Instance.translate("skillname" + part + "_" + i);
            skillDesc[i] = LocalizeManager.Instance.translate("skilldesc" + part + "_" + i);
            string str = string.Empty;
            if ((int)GM.Mastery_Point(part)[i] < LvLimit[i])
            {
                // For example, an m_val of 0.1 shows "(+2)".
                str = "<color=#00ff00ff>(+" + Mathf.FloorToInt(GM.m_val(part, i) * 20f) + ") </color>";//mval 은 몇배인지
            }
            // For example, an m_value of 0.25 shows "25%" in front of any hint.
            str = (int)(GM.m_value(part, i) * 100) + "%" + str;
            skillDesc[i] = skillDesc[i].Replace("%%", str);
        }
    }
}
