namespace Beldaria.Utility
{
    // A seeded chance: the same seed gives the same answers.
    public class PseudoRandom
    {
        private readonly System.Random _random;

        public PseudoRandom(float factor, int seed)
        {
            _random = new System.Random(seed);
        }

        public bool Get(float probability, bool flag)
        {
            return _random.NextDouble() < probability;
        }
    }
}
