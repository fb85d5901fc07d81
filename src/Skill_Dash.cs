/*
 * Runs a short dash hit for either the player or the rival. Each enable hides the weapon, turns
 * the hit collider on and plays the effect and sound, and after 0.3 s EndAction restores the
 * weapon and deactivates the object. isRival picks the tag to hit and whose mastery data enables
 * the ice effect and rolls slow and vamp. Damage is double the skill damage, or double the PvP
 * skill value in PvP.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ScottGarland;

public class Skill_Dash : MonoBehaviour {
	
	public GameObject Weapon;
	public AudioSource audios;
	public AudioClip sound;
	public Collider2D col;
	public GameObject Fx;
	public GameObject IceFx;
	private MyCharacter MC;
	private GameManager GM;
	public bool isRival;
	private EnemyCharacter EC;

	private string target;
	private Coroutine co;
	
	void Awake(){
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
	}

	void OnEnable(){
		// Looked up on enable rather than in Awake, and only while still null.
		if(EC == null){
			EC = FindObjectOfType<EnemyCharacter>();
		}
		
		if(co != null){
			StopCoroutine(co);
		}
		co = StartCoroutine(dashCo());
		IceFx.SetActive(false);
		
		if(isRival == false){
			target = "Enemy";
			if(GM.Mastery_Point(2)[4] > 0){
				IceFx.SetActive(true);
			}
		}else{
			target = "Player";
			if(EC.rivaldata.mastery_skill[4] > 0){
				IceFx.SetActive(true);
			}
		}
		
	}
	
	IEnumerator dashCo(){
		
		Fx.SetActive(false);
		Fx.SetActive(true);
		Weapon.SetActive(false);
		col.enabled = true;
		audios.PlayOneShot(sound,1);
		
		yield return new WaitForSeconds(0.3f);
		
		EndAction();
		
	}
	
	
	void OnDisable(){
		Weapon.SetActive(true);	
	}
	
	public void EndAction(){

		Weapon.SetActive(true);	
		gameObject.SetActive(false);
	}
	
	void OnTriggerEnter2D(Collider2D other){
		
		if(other.CompareTag(target)){

			EffectType eft = EffectType.None;
			EffectType vamp = EffectType.None;

			BigInteger dmg = GM.SkillDamage *2;
			
			if(isRival == false){
				
				if(UnityEngine.Random.value < GM.m_value(2,4)){
					eft = EffectType.Slow;
				}
			
				if(UnityEngine.Random.value < GM.m_value(2,5)){
					vamp = EffectType.Vamp;
				}
			}else{
				// The rival's chance scales with its mastery level: if m_val returns 1, level 3
				// gives 0.2 × 1 × 3 = 0.6.
				if(UnityEngine.Random.value < 0.2f * GM.m_val (2,4) * EC.rivaldata.mastery_skill[4]){
					eft = EffectType.Slow;
				}
				
				if(UnityEngine.Random.value < 0.2f * GM.m_val(2,5) * EC.rivaldata.mastery_skill[5]){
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
				if(isRival == true){
					// In PvP the damage computed above is replaced by the attacker's PvP skill
					// value, doubled.
					dmg = EC.pvpSkill *2;
					other.GetComponent<MyCharacter>().Hit(dmg,DmgType.Skill,eft,vamp);
					GM.CriSound();
				}else{
					dmg = MC.pvpSkill *2;
					other.GetComponent<EnemyCharacter>().Hit(dmg,DmgType.Skill,eft,vamp);
					GM.CriSound();
				}
			}
		}
		
	}//Ontrigger

}
