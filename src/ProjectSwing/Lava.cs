using UnityEngine;

namespace ProjectSwing
{
	// Marker component: touching it costs the player a life.
	public class Lava : MonoBehaviour { }
}
