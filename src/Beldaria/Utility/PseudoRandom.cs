namespace Beldaria.Utility
{
    /// <summary>
    /// A seeded chance that grows after each miss: the n-th try after a hit succeeds with
    /// probability * (1 + growth * misses). The first try has exactly the given probability.
    /// </summary>
    public class PseudoRandom
    {
        private readonly float _growth;
        private readonly System.Random _random;
        private int _misses;

        public PseudoRandom(float growth, int seed)
        {
            _growth = growth;
            _random = new System.Random(seed);
        }

        public bool Get(float probability, bool resetOnHit)
        {
            var hit = _random.NextDouble() < probability * (1f + _growth * _misses);
            if (!hit)
            {
                _misses++;
            }
            else if (resetOnHit)
            {
                _misses = 0;
            }
            return hit;
        }
    }
}
