/*
 * Dresses a statue in randomly picked equipment sprites from the character's arrays each time it
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatueRandom : MonoBehaviour {

	public SpriteRenderer helmet;
	public SpriteRenderer tail;
	public SpriteRenderer armor;
	public SpriteRenderer hood;
	public SpriteRenderer weapon;
	public Text names;
	private MyCharacter MC;

	void Awake(){
		MC = FindObjectOfType<MyCharacter>();
	}

	void OnEnable(){
		init();
	}

	public void init(){
		helmet.sprite = eq_sprite(MC.Eq_Helmet);
		tail.sprite = eq_sprite (MC.Eq_Tails);
		armor.sprite = eq_sprite (MC.Eq_Armors);
		hood.sprite = eq_sprite (MC.Eq_Hoods);
		weapon.sprite = eq_sprite (MC.Eq_Weapons);
	}

	Sprite eq_sprite(Sprite[] lists){
		// The int Range excludes its upper bound and starts at 1, so element 0 is never picked and
		// each array needs at least two entries.
		return lists [Random.Range (1, lists.Length)];
	}
}
