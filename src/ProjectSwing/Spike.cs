/*
 * Empty component that only marks an object as a spike.
 */
using UnityEngine;

namespace ProjectSwing
{
	public class Spike : MonoBehaviour { }
}
