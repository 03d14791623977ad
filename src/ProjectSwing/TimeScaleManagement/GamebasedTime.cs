using UnityEngine;

namespace ProjectSwing.TimeScaleManagement
{
	public class GamebasedTime
	{
		/// <summary>
		/// In game, time is scaled, so game logic follows slow motion and tutorial time scales;
		/// elsewhere, where time is held at 0, the unscaled time is used.
		/// </summary>
		public static float GetDeltaTime()
		{
			if (D.didInit && D.gameState.currentState == GameStateManager.GameState.Playing)
			{
				return Time.deltaTime;
			}

			return Time.unscaledDeltaTime;
		}

		public static float GetTime()
		{
			if (D.didInit && D.gameState.currentState == GameStateManager.GameState.Playing)
			{
				return Time.time;
			}
			return Time.unscaledTime;
		}
	}
}
