/*
 * Unlocks skill buttons by character level, starts skills and counts down their cooldowns in the
 * UI. ActiveSkill checks the level gate and the character's state, then sets the slot's cooldown
 * from its base time scaled by mastery and pet reductions and re-enables the skill object.
 * FixedUpdate counts down, flashes and plays a sound once a used slot is ready, and redraws fill
 * and label. While the component is enabled, the LvUp event re-runs UnLock.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class SkillManager : MonoBehaviour {//스킬 슬롯 및 쿨타임 관리

    private bool[] CoolB;//쿨이 줄이고 있는지 확인
	public List<GameObject> SkillObj = new List<GameObject>();
	public List<Image> Cool = new List<Image>();
	public List<GameObject> CoolFlash = new List<GameObject>();
	public List<Text> CoolLabel = new List<Text>();
	private float[] CoolTime = new float[2];
	/// <summary>
	/// Base cooldowns in seconds for slots 0 to 3; slot 3 only fires when CurrentHP is below Armor.
	/// </summary>
	private float[] CoolT = new float[4]{3,8,5,30};
	
	private MyCharacter MC;
	private GameManager GM;
	private GetCoin getCoin;
	private Transform myT;
	private UIManager UM;
	private UnityAction unlock;
	public GameObject lock1;
	public GameObject lock2;
	public GameObject lock3;
	private float healcool;
	private float ct;

	void Awake(){
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter>();
		UM = FindObjectOfType<UIManager>();
		getCoin = FindObjectOfType<GetCoin>();
		myT = transform;
		unlock = new UnityAction(UnLock);


	}

	void OnEnable(){
		EventManager.StartListening(MyEvent.LvUp,unlock);
	}

	void OnDisable(){
		EventManager.StopListening(MyEvent.LvUp,unlock);
	}

	void UnLock(){
		if(GM.CharacterLv < 3){
			lock1.SetActive(true);
		}else{
			lock1.SetActive(false);
		}

		if(GM.CharacterLv < 6){
			lock2.SetActive(true);
		}else{
			lock2.SetActive(false);
		}

		if(GM.CharacterLv < 9){
			lock3.SetActive(true);
		}else{
			lock3.SetActive(false);
		}
	}

	void Start(){
		// The arrays are sized by the number of cooldown images but the loop runs over SkillObj,
		// so the lists must be the same length.
		CoolTime = new float[Cool.Count];
		CoolB = new bool[Cool.Count];
		for(int i=0;i<SkillObj.Count;i++){
			if(SkillObj[i] != null){
				SkillObj[i].SetActive(false);
			}
			
			CoolTime[i]=0;
			CoolFlash[i].SetActive(false);
			CoolB[i] = false;
		}
		UnLock();
	}


	
	public void ActiveSkill(int i){
		
		switch(i){
		case 1:
			if(GM.CharacterLv < 3){
				return;
			}
			break;
		case 2:
			if(GM.CharacterLv < 6){
				return;
			}
			break;
		case 3:
			if(GM.CharacterLv < 9){
				return;
			}
			break;
		}
		
		
		if(!MC.isLifting && !MC.isDead && !MC.isStun){	//리프팅중이거나 죽었으면 취소
			
			if(CoolTime[i] <= 0){	//쿨이 끝났다면
				
				if(i.Equals(3)){
					
					if(GM.CurrentHP < GM.Armor){
						
						MasterySkillCoin();
						if(GM.Mastery_Point(2)[6]>0){
							healcool = 0.5f;
						}
						// Example: with m_value(2,0) at 0.2, the heal mastery point and the pet,
						// slot 3 gets 30 × 0.8 × 0.5 × 0.95 = 11.4 s.
						CoolTime[i] = CoolT[i] * ((1f - GM.m_value (2,0)) *(1f-healcool)*(1f-ct));
						CoolB[i] = true;
						// Toggling off then on reruns the skill object's OnEnable even if it is
						// still active.
						SkillObj[i].SetActive(false);
						SkillObj[i].SetActive(true);
						GM.SkillUseNum = (ObscuredInt) (GM.SkillUseNum +1);
					
					}
					
				}else{
					
					MasterySkillCoin();
					CoolTime[i] = CoolT[i]* (1f - GM.m_value (2,0)) *(1f-ct);
					CoolB[i] = true;
					SkillObj[i].SetActive(false);
					SkillObj[i].SetActive(true);
					GM.SkillUseNum = (ObscuredInt) (GM.SkillUseNum +1);
				}
				
	
				
				switch(i){
				case 0:
					UM.AddTutoNum(5);
					break;
				case 1:
					MC.Skill_Grap();
					break;
				case 2:
					MC.Skill_Dash();
					break;
					
				}
				
			}
			
		}

	}

	void MasterySkillCoin(){
		if(Random.value < GM.m_value(2,1)){
			getCoin.GenCoin(myT.position,Random.Range(5,10),GM.MonCoin);
		}
	}

	public void ResetSkillCool(){

		for(int i=0; i<CoolTime.Length; i++){
			CoolTime[i] = 0;
		}
	}

	void FixedUpdate(){

		if(GM.Pets[7] == true){
			ct = 0.05f;
		}else{
			ct = 0;
		}

		for(int i=0;i<CoolTime.Length;i++){
			if(CoolTime[i] > 0){
				CoolTime[i]-=Time.deltaTime;
				CoolFlash[i].SetActive(false);
			}else{
				// CoolB makes the ready flash and sound happen once per use rather than every
				// frame.
				if(CoolB[i] == true){
					GM.BuffSound(0.15f);
					CoolFlash[i].SetActive(true);
					CoolTime[i] = 0;
					CoolB[i] = false;
				}
			}
			//마스터리에서 변화된 쿨타임 적용
			if(i.Equals(3)){//힐
				healcool = GM.Mastery_Point(2)[6]>0 ? 0.5f : 0;
				// The fill divides by the same scaled total used at activation, so it runs from 1
				// down to 0; healcool is re-read here because ActiveSkill only sets it on use.
				Cool[i].fillAmount = CoolTime[i]/(CoolT[i] * ((1f - GM.m_value (2,0)) *(1f-healcool)*(1f-ct)));
			}else{
				Cool[i].fillAmount = CoolTime[i]/(CoolT[i] * (1f - GM.m_value (2,0))*(1f-ct));
			}
			
			if(CoolTime[i] >= 0.1){
				CoolLabel[i].text = CoolTime[i].ToString("#,0.0");
			}else{
				CoolLabel[i].text = string.Empty;
			}
			
		}//for i
	}//fixed
}
