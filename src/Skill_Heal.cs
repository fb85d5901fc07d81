/*
 * Heals on enable and, if a mastery point is set, briefly deals a hit. The player side adds 20% of
 * Armor to HP, or 40% when Mastery_Point(1)[6] is set; the rival heals by the same share of its
 * PvP defence, gated by mastery_def. When Mastery_Point(0)[6] or the rival's mastery_atk[6] is
 * set, the collider stays live for 0.1 s, and anything with the target tag that enters it takes
 * ten times the skill damage.
 */
using UnityEngine;
using ScottGarland;

public class Skill_Heal : MonoBehaviour {
	
	private GameManager GM;
	private MyCharacter MC;
	public Collider2D col;
	public GameObject fx;
	public bool isRival;
	private EnemyCharacter EC;

	private string target;

	void Awake(){
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
	}
	
	void OnEnable(){
		
		if(EC == null){
			EC = FindObjectOfType<EnemyCharacter>();
		}
		
		fx.SetActive(false);
		
		if(isRival == false){
			
			target = "Enemy";
			
			float val = 0.2f;
			
			if(GM.Mastery_Point(1)[6] > 0){
				val +=0.2f;
			}
			
			// Example: Armor 1000 with the mastery point gives 0.4 × 1000 = 400 HP.
			BigInteger h = BigInteger.Multiply(GM.Armor, val);
			
			GM.AddHp(h);
			
			if(GM.Mastery_Point(0)[6] > 0){
				col.enabled = true;
				fx.SetActive(true);
				// off only disables the collider; the object itself stays active.
				Invoke("off",0.1f);
			}else{
				col.enabled = false;
			}
		}else{
			
			target = "Player";
			
			float val = 0.2f;
			
			if(EC.rivaldata.mastery_def[6] > 0){
				val +=0.2f;
			}
			
			BigInteger h = BigInteger.Multiply(EC.pvpDef, val);
			EC.Heal(h);
			if(EC.rivaldata.mastery_atk[6] >0){
				col.enabled = true;
				fx.SetActive(true);
				Invoke("off",0.1f);
			}else{
				col.enabled = false;
			}
		}
		
		
	}//enable
	
	void off(){
		col.enabled = false;
	}
	
	void OnTriggerEnter2D(Collider2D other){
		
		if(other.CompareTag(target)){
			if(MC.isPVP == false){
				
				if(other.GetComponent<Monster>() != null){
					other.GetComponent<Monster>().Hit(GM.SkillDamage*10,DmgType.Skill,EffectType.None,EffectType.None);
					GM.CriSound();
				}else{
					other.GetComponent<Boss>().Hit(GM.SkillDamage*10,DmgType.Skill,EffectType.None,EffectType.None);
					GM.CriSound();
				}
			}else{
				if(isRival == false){
					other.GetComponent<EnemyCharacter>().Hit(MC.pvpSkill *10,DmgType.Skill,EffectType.None,EffectType.None);
					GM.CriSound();
				}else{
					other.GetComponent<MyCharacter>().Hit(EC.pvpSkill*10,DmgType.Skill,EffectType.None,EffectType.None);
					GM.CriSound();
				}
			}
		}
		
	}
	

}
