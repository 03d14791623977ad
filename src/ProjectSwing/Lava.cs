using UnityEngine;

namespace ProjectSwing
{
	/// <summary>
	/// Marker component: touching it costs the player a life.
	/// </summary>
	public class Lava : MonoBehaviour { }
}
