/*
 * Multiplies the object's scale by a random factor between 0.8 and 1.2 once on Awake, so copies of
 * the same prefab vary in size.
 */
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing
{
    public class RandomScalePoint : MonoBehaviour
    {
        private readonly Vector2 RANDOM_SCALE_INTERVAL = new Vector2(0.8f, 1.2f);

        private void Awake()
        {
            float randomScale = UnityEngine.Random.Range(RANDOM_SCALE_INTERVAL.x, RANDOM_SCALE_INTERVAL.y);
            this.transform.localScale *= randomScale;
        }
    }
}
