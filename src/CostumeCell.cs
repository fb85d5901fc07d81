/*
 * Fills one costume list entry for a helmet (type 0) or a tail (type 1), and equips or unequips it
 * on the shared GameManager. Init caches the type and index that the Eq and UnEq buttons later
 * write back. Both buttons then raise CostumeUpdate and Upgrade so listeners refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostumeCell : MonoBehaviour {

    public Image Equip;

    GameManager GM;
    MyCharacter MC;
    public GameObject unButton;
    public GameObject EqButton;
    public GameObject[] Stars;
    public Text title;
    public Text desc;

    int EqN;
	int type;

    /// <summary>
    /// Bonus label per grade: grade 0 shows +1% and grade 4 shows +10%, so grades must stay within
    /// 0 to 4.
    /// </summary>
    string[] p = new string[] { "+1%", "+3%", "+5%", "+7%", "+10%" };


	void Awake()
	{
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
	}

	public void Init(int Type, int n)
	{
		for(int i=0;i<Stars.Length;i++)
		{
			Stars[i].SetActive(false);
		}

		EqN = n;
		type = Type;

		int index =0;
		switch (Type)
		{
			case 0:
				Equip.sprite = MC.Eq_Helmet[n];
				index = (int)GM.Helmet;
				// Grade g lights g + 1 stars. For example, grade 2 shows three stars and +5%.
				for(int i=0;i<GM.Grade_helmet[n]+1;i++)
				{
					Stars[i].SetActive(true);
				}
				// Keys count from costume 1, so index n uses key n - 1. Index 0 is the value UnEq
				// stores.
				title.text = LocalizeManager.Instance.translate("cat_head_" + (n-1));
				desc.text = LocalizeManager.Instance.translate("atk") + p[GM.Grade_helmet[n]];

				break;
			case 1:
				Equip.sprite = MC.Eq_Tails[n];
				index = (int)GM.Tail;
				for(int i=0;i<GM.Grade_Tail[n]+1;i++)
				{
					Stars[i].SetActive(true);
				}
				title.text = LocalizeManager.Instance.translate("cat_tail_" + (n - 1));
				desc.text = LocalizeManager.Instance.translate("def") + p[GM.Grade_Tail[n]];

				break;
		}

		// Only the entry matching the currently equipped index shows the unequip button.
		if(index.Equals(n))
		{
            unButton.SetActive(true);
			EqButton.SetActive(false);
		}
		else
		{
            unButton.SetActive(false);
			EqButton.SetActive(true);
		}

	}

	public void Eq()
	{
		switch (type)
		{
			case 0:
                GM.Helmet = EqN;
				break;
			case 1:
                GM.Tail = EqN;
				break;
		}
		EventManager.TriggerEvent(MyEvent.CostumeUpdate);
		EventManager.TriggerEvent(MyEvent.Upgrade);

	}

	public void UnEq()
	{
		switch (type)
		{
			case 0:
                GM.Helmet = 0;
				break;
			case 1:
                GM.Tail = 0;
                break;
		}
		EventManager.TriggerEvent(MyEvent.CostumeUpdate);
        EventManager.TriggerEvent(MyEvent.Upgrade);
	}
}
