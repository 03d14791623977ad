/*
 * Triggers slow motion when this object's trigger touches a collider on the Spikes layer; other
 * layers only log a warning, and nothing happens before D.didInit.
 */
using Beldaria.Logging;
using ProjectSwing;
using UnityEngine;

public class SpikeDetector : MonoBehaviour
{
	private int _spikeLayer;

	private void Awake()
	{
		_spikeLayer = LayerMask.NameToLayer("Spikes");
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!D.didInit)
		{
			return;
		}

		if (other.gameObject.layer != _spikeLayer)
		{
			Log.Warning("SpikeDetector detected something that is not Spikes: " + LayerMask.LayerToName(other.gameObject.layer));
			return;
		}

		D.slowMotion.TriggerSlowMotion();
	}
}
