using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the duel leaderboard.
/// </summary>
public class pvp_ranklist : MonoBehaviour
{
    public Text nameLabel;
    public Text rankLabel;
    public Text scoreLabel;
}
