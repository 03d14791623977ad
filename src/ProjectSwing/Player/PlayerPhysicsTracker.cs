/*
 * Caches the rigidbody's speed and unit direction once per physics step, sampled after FixedUpdate
 * by a coroutine started in OnEnable; PlayerMoveAudio reads the speed.
 */
using System.Collections;
using UnityEngine;

namespace ProjectSwing.Player {
	public class PlayerPhysicsTracker : MonoBehaviour {
		
		public float velocityMagnitude { get; private set; }
		
		public Vector2 velocityNormalized { get; private set; }
		
		public Rigidbody2D rigidbody { get; private set; }
		
		void Awake(){
			rigidbody = GetComponent<Rigidbody2D>();
		}
		
		void OnEnable(){
			StartCoroutine(AfterFixedUpdate());
		}
		
		IEnumerator AfterFixedUpdate(){
			while(true){
				yield return new WaitForFixedUpdate();
				
				velocityMagnitude = rigidbody.velocity.magnitude;
				// Zero speed gives a zero direction instead of dividing by zero.
				velocityNormalized = velocityMagnitude > 0f ? rigidbody.velocity / velocityMagnitude : Vector2.zero;
			}
		}
	}
}
