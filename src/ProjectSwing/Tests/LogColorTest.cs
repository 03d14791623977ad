/*
 * Sends one message at each of the four log levels on Awake.
 */
using Beldaria.Logging;
using UnityEngine;

namespace ProjectSwing.Tests
{
	public class LogColorTest : MonoBehaviour
	{
		// Use this for initialization
		void Awake()
		{
			Log.Info("Info test");
			Log.Warning("Warning test");
			Log.Debug("Debug test");
			Log.Error("Error test");
		}
	}
}
