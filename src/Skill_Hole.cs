/*
 * Deals a black hole skill hit and deactivates itself 0.5 s after each enable. Any collider with
 * the target tag that enters takes one times the skill damage. Stun and vamp chances come from
 * mastery table 1 for the player, or from the rival's mastery_def levels.
 */
using UnityEngine;
using ScottGarland;

public class Skill_Hole : MonoBehaviour {
	//블랙홀 스킬 
	private GameManager GM;
	private MyCharacter MC;
	public bool isRival;
	private EnemyCharacter EC;
	
	private string target;

	void Awake(){
		GM = GameManager.Instance;
		MC= FindObjectOfType<MyCharacter>();
	}
	
	void OnEnable(){

		if(isRival == false){
			target = "Enemy";
		}else{
			target = "Player";
			
		}
		
		if(EC == null){
			EC = FindObjectOfType<EnemyCharacter>();
		}
		
		
		Invoke("Off",0.5f);
	}
	
	void Off(){
		gameObject.SetActive(false);
	}
	
	void OnTriggerEnter2D(Collider2D other){
		
		if(other.CompareTag(target)){
			EffectType eft = EffectType.None;
			EffectType vamp = EffectType.None;

			BigInteger dmg = GM.SkillDamage;

			if(isRival == false){
				
				if(UnityEngine.Random.value < GM.m_value(1,4)){
					eft = EffectType.Stun;
				}
				
				if(UnityEngine.Random.value < GM.m_value(1,5)){
					vamp = EffectType.Vamp;
				}
				
			}else{
				
				if(UnityEngine.Random.value < 0.2f * GM.m_val(1,4) * EC.rivaldata.mastery_def[4]){
					eft = EffectType.Stun;
				}
				
				if(UnityEngine.Random.value < 0.2f * GM.m_val(1,5) * EC.rivaldata.mastery_def[5]){
					vamp = EffectType.Vamp;
				}
			}
			
			if(MC.isPVP == false){
				
				if(other.GetComponent<Monster>() != null){
					other.GetComponent<Monster>().Hit(dmg,DmgType.Skill,eft,vamp);
				}else{
					other.GetComponent<Boss>().Hit(dmg,DmgType.Skill,eft,vamp);
				}
			}else{
				if(isRival == true){//적의 경우 
					// In PvP the attacker's PvP skill value replaces the skill damage and, unlike
					// dash and whirl, is not multiplied.
					dmg = EC.pvpSkill;
					other.GetComponent<MyCharacter>().Hit(dmg,DmgType.Skill,eft,vamp);
					GM.CriSound();
				}else{
					dmg = MC.pvpSkill;
					other.GetComponent<EnemyCharacter>().Hit(dmg,DmgType.Skill,eft,vamp);
					GM.CriSound();
					
				}
			}
		}
		
	}
}
