/*
 * Eases this object toward Target after all Update calls run.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{	
        public Transform Target;
        public float Speed;
        Transform myT;

        void Start ()
        {
                myT = transform;
        }

        /// <summary>
        /// Covers deltaTime*Speed of the remaining gap per frame, e.g. 0.02*5 = 10%.
        /// </summary>
        void LateUpdate ()
        {
                // smooth movement, 
                transform.position = Vector3.Lerp (myT.position, Target.position, Time.deltaTime * Speed);	
        }

}
