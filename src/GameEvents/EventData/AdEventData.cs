/*
 * Carries an ad's type and an optional, nullable show result.
 */
using ProjectSwing.Ads;
using UnityEngine.Advertisements;

namespace GameEvents.EventData
{
    public struct AdEventData
    {
        public AdType type;
        public ShowResult? result;
    }
}
