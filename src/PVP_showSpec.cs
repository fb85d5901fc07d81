/*
 * Inspector-held UI references for showing a PvP player's name, score, levels, skill icons and
 * equipment; no logic.
 */
using UnityEngine;
using UnityEngine.UI;
public class PVP_showSpec : MonoBehaviour
{
    public Text Name;
    public Text Score;

    public Text cLv_atk;
    public Text cLv_skill;
    public Text cLv_def;

    public Text m_lvs;
    public Image[] skillicon;

    public Image helmet;
    public Image tail;
    public Image aura;
    public Image armor;
    public Image hood;
    public Image weapon;
}
