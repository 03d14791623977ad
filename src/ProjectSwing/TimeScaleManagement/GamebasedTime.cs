using UnityEngine;

namespace ProjectSwing.TimeScaleManagement
{
	public class GamebasedTime
	{
		/// <summary>
		/// In game, time is unscaled, so game logic ignores slow motion and tutorial time scales;
		/// elsewhere the scaled time is used.
		/// </summary>
		public static float GetDeltaTime()
		{
			if (D.didInit && D.gameState.currentState == GameStateManager.GameState.Playing)
			{
				return Time.unscaledDeltaTime;
			}

			return Time.deltaTime;
		}

		public static float GetTime()
		{
			if (D.didInit && D.gameState.currentState == GameStateManager.GameState.Playing)
			{
				return Time.unscaledTime;
			}
			return Time.time;
		}
	}
}
