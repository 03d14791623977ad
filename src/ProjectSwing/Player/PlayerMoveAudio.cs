/*
 * Plays the SaucerMoving sound while this object is enabled, locked to the object and stopped and
 * unlocked on disable. Each frame the volume follows the player's speed from PlayerPhysicsTracker:
 * muted outside the Playing and Over states or when timeScale is 0. Otherwise it is speed over 30,
 * clamped to 1, times 0.8 while roped or 0.4 while free.
 */
using Beldaria.Audio;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Player {

	public class PlayerMoveAudio : MonoBehaviour {
		
		AudioSourceWrapper _audioSource;
		
		PlayerMain _player;
		
		private PlayerPhysicsTracker _physicsTracker;

		void Awake(){
			_player = GetComponent<PlayerMain>();
			_physicsTracker = GetComponent<PlayerPhysicsTracker>();
		}

		void OnEnable(){
			_audioSource = AudioPlayer.Play(Sounds.SaucerMoving);
			AudioPlayer.LockAudioSource(_audioSource, gameObject);
		}
		
		void OnDisable(){
			_audioSource.Stop();
			AudioPlayer.UnlockAudioSource(_audioSource, gameObject);
		}

		void Update(){
			if(D.gameState.currentState != GameStateManager.GameState.Playing && D.gameState.currentState != GameStateManager.GameState.Over) {
				_audioSource.volume = 0f;
				return;
			}
			
			// Example: speed 15 gives 0.5, so volume 0.4 while connected and 0.2 while free; speed
			// 30 or more gives 0.8 or 0.4.
			float percentage = Mathf.Clamp01(_physicsTracker.velocityMagnitude / 30f);

			//set volume to 0 while time is stopped:
			if(Mathf.Approximately(Time.timeScale, 0f)){
				_audioSource.volume = 0f;
			}else if(_player.connectedPoint != null){
				_audioSource.volume = 0.8f * percentage;
			}else{
				_audioSource.volume = 0.4f * percentage;
			}
		}
	}
}
