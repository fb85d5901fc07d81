/*
 * Trigger helper that hands the character the transform of a living Monster with the configured
 * tag. This happens only while the character has no close enemy, and the check runs on entry and
 * on every step the Monster stays inside.
 */
using UnityEngine;

public class DetectOther : MonoBehaviour {

    public string TargetTag;
    public MyCharacter MC;

    void Start()
    {
		
    }


	private void OnTriggerStay2D(Collider2D other)
	{
		if(other.CompareTag(TargetTag) && !MC.isNearEnemy)
		{
			if(other.GetComponent<Monster>() != null)
			{
				if(!other.GetComponent<Monster>().isDead)
				{
					MC.NearEnemys = other.transform;
				}
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if(other.CompareTag(TargetTag) && !MC.isNearEnemy)
		{
			if(other.GetComponent<Monster>() != null)
			{
				if(!other.GetComponent<Monster>().isDead)
				{
					MC.NearEnemys = other.transform;
				}
			}
		}
	}


}
