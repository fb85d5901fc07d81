/*
 * Fires pooled bullets from a monster toward the player on a random timer. FixedUpdate casts a ray
 * along the line from this object to the shoot point and sets isOK. The GenShoot coroutine,
 * restarted on each enable, calls Gen only while isOK is true, and Gen launches each bullet along
 * the direction FixedUpdate last stored.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using EZObjectPools;

public class Shoot : MonoBehaviour {
	
	private Transform myT;
	public Transform shootpos;
	public AudioSource audios;
	public GameObject bullet;
	public Monster MS;
	private Vector3 h = new Vector3(0,0,180);
	private Coroutine co;
	private float sec;
	private EZObjectPool pool;
	private RaycastHit2D hit;
	public bool isOK;
	private int layerMask;
	private Vector2 dir;


	void Awake(){
		myT = transform;
		pool = GameObject.Find("BulletGenerator").GetComponent<EZObjectPool>();
		layerMask = 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("Wall");
	}

	void OnEnable(){
		
		sec = Random.Range(1f,1.5f);
		audios.enabled =false;
		if(co != null){
			StopCoroutine(co);
		}
		co = StartCoroutine(GenShoot());
	}

	IEnumerator GenShoot(){
	
		yield return new WaitForSeconds(sec);
		while(true){
			if(isOK){
				Gen();
			}
		
			sec = Random.Range(1f,2f);
			yield return new WaitForSeconds(0.1f);
			bullet.SetActive(true);
			yield return new WaitForSeconds(sec);
			
			
		}
	}

	void Gen(){
	
		// The bullet object is hidden while firing and shown again 0.1 s later by GenShoot.
		bullet.SetActive(false);
		audios.enabled =false;
		audios.enabled =true;
		
		GameObject temp;
		if(!pool.TryGetNextObject(shootpos.position,Quaternion.identity, out temp)) return;
		temp.SetActive(true);

		if(MS.isLeft){
			temp.transform.eulerAngles = myT.eulerAngles + h;
		}else{
			temp.transform.eulerAngles = myT.eulerAngles;
		}

		temp.GetComponent<Rigidbody2D>().AddForce(dir.normalized * 12, ForceMode2D.Impulse);
	}

	void FixedUpdate(){

		dir = (shootpos.position - myT.position);
		hit = Physics2D.Raycast(myT.position, dir.normalized, 5f,layerMask);
		// A ray that hits nothing within 5 units leaves isOK as it was, while a Wall hit clears
		// it.
		if(hit.collider != null){
			if(hit.collider.CompareTag("Player")){
				isOK= true;
			}else{
				isOK= false;
			}
		}
	}
}
