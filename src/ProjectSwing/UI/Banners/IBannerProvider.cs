/*
 * Supplies the current banner, raises an event when it updates, and can reset it.
 */
using System;

namespace ProjectSwing.UI.Banners
{
    public interface IBannerProvider
    {
        event Action bannerUpdated;
        Banner GetBanner();
        void ResetBanner();
    }
}
