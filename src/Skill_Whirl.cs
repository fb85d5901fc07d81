/*
 * Spins the object in full turns as a whirl attack, hiding the weapon until the spin ends. Each
 * enable kills any running tween, resets the rotation and starts N linear 360-degree loops of
 * Speed seconds each. Each loop end re-arms the collider and replays the sound through SwingSound,
 * and the final loop calls EndAction to restore the weapon and deactivate. isRival picks the
 * target tag and whose mastery sets the ice effect, the red tint and the slow chance.
 */
using UnityEngine;
using DG.Tweening;
using ScottGarland;

public class Skill_Whirl : MonoBehaviour {
	
	public GameObject Weapon;
	public AudioSource audios;
	public AudioClip sound;
	public Collider2D col;
	public int N =1;
	public float Speed =0.2f;
	public GameObject Fx;
	public GameObject IceFx;
	private Transform myT;
	private Vector3 rot = new Vector3(0,0,360);
	private MyCharacter MC;
	private GameManager GM;
	private EnemyCharacter EC;
	public bool isRival;
	public Color redCol;
	public SpriteRenderer whirlImg;


	private string target;
	
	void Awake(){
		GM = GameManager.Instance;
		myT = transform;
		MC = FindObjectOfType<MyCharacter>();
	}
	
	public void SwingSound(){
		col.enabled =false;
		// Turning the collider off and on lets targets still inside be hit again on each turn.
		col.enabled = true;
		audios.PlayOneShot(sound,0.8f);
	}
	
	void OnEnable(){
		
		if(EC == null){
			EC = FindObjectOfType<EnemyCharacter>();
		}
		Fx.SetActive(false);
		Fx.SetActive(true);
		Weapon.SetActive(false);
		col.enabled = true;
		audios.PlayOneShot(sound,0.8f);
		
		// Killing without completing stops an old spin's OnComplete from ending this new one.
		myT.DOKill(false);
		myT.localEulerAngles = Vector3.zero;
		myT.DOLocalRotate(rot,Speed,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(N,LoopType.Incremental).OnStepComplete(()=>{
			SwingSound();
		}).OnComplete(()=>{
			EndAction();
		});
		
		IceFx.SetActive(false);
		
		if(isRival == false){
			target = "Enemy";
			if(GM.Mastery_Point(0)[5] >0){
				IceFx.SetActive(true);
			}
			
			if(GM.Mastery_Point(0)[4] >0){
				whirlImg.color = redCol;
			}else{
				whirlImg.color = Color.white;
			}
			
		}else{
			target = "Player";
			
			if(EC.rivaldata.mastery_atk[5]>0){
				IceFx.SetActive(true);
			}
			
			if(EC.rivaldata.mastery_atk[4] >0){
				whirlImg.color = redCol;
			}else{
				whirlImg.color = Color.white;
			}
		}
		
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
			
			// Example: skill damage 100 with m_value(0,4) at 0.3 gives 130.
			BigInteger dmg = BigInteger.Multiply(GM.SkillDamage, 1f + GM.m_value(0,4));
			EffectType eft = EffectType.None;

			if(isRival == false){
				
				if(UnityEngine.Random.value < GM.m_value(0,5)){
					eft = EffectType.Slow;
				}
			}else{
				if(UnityEngine.Random.value < 0.2f * GM.m_val (0,5) * EC.rivaldata.mastery_atk[5]){
					eft = EffectType.Slow;
				}
				
			}
			
			if(MC.isPVP == false){
				
				if(other.GetComponent<Monster>() != null){
					other.GetComponent<Monster>().Hit(dmg,DmgType.Skill,eft,EffectType.None);
				}else{
					other.GetComponent<Boss>().Hit(dmg,DmgType.Skill,eft,EffectType.None);
				}
			}else{
				if(isRival == true){
					// The rival bonus is 0.2 × m_val(0,4) × its mastery level, so level 2 with
					// m_val at 1 adds 40%.
					dmg = BigInteger.Multiply(EC.pvpSkill, 1f + 0.2f * GM.m_val(0,4) * EC.rivaldata.mastery_atk[4]);
					other.GetComponent<MyCharacter>().Hit(dmg,DmgType.Skill,eft,EffectType.None);
					GM.CriSound();
				}else{
					dmg = BigInteger.Multiply(MC.pvpSkill, 1f + GM.m_value(0,4));
					other.GetComponent<EnemyCharacter>().Hit(dmg,DmgType.Skill,eft,EffectType.None);
					GM.CriSound();
				}
			}
		}
		
	}

}
