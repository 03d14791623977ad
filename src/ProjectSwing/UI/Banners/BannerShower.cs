/*
 * Displays the banners from D.bannerProvider as stacked UI instances and animates each change from
 * one banner list to the next. A bannersUpdated event or the player losing all lives calls
 * UpdateIfShould. It either starts a new SetupBanners run or, while the object is inactive or an
 * overlay is open, marks the update as pending, which a later overlay close replays. SetupBanners
 * creates instances for new banners, fades out dropped ones, slides staying ones to their new
 * offsets and drops new ones in from above. It then destroys the dropped instances and records the
 * new list. _bannerToInstance maps each Banner to its instance and outlives runs that
 * StopAllCoroutines cuts short.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Beldaria;
using Beldaria.Logging;
using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using UnityEngine;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;

namespace ProjectSwing.UI.Banners
{
    public class BannerShower : UIModule
    {
        [SerializeField] private RectTransform _bannerParent;
        [SerializeField] private float _spacing;
        [SerializeField] private AnimationCurve _bounceCurve;

        /// <summary>
        /// Set when an update arrives while the shower can't animate, so that closing the overlay
        /// replays it.
        /// </summary>
        private bool _pendingUpdate;

        /// <summary>
        /// Banner defines no equality, so keys compare by reference: a provider must return the
        /// same Banner object for it to count as staying. Holds every live instance, including
        /// those left by an interrupted run.
        /// </summary>
        private readonly Dictionary<Banner, RectTransform> _bannerToInstance =
            new Dictionary<Banner, RectTransform>();

        /// <summary>
        /// Banners shown by the last completed SetupBanners; used to tell new, staying and dropped
        /// banners apart.
        /// </summary>
        private List<Banner> _currentBanners = new List<Banner>();
        /// <summary>
        /// False while a full-screen overlay is open.
        /// </summary>
        private bool _isVisible = true;

        protected override void OnInitModule()
        {
            D.bannerProvider.bannersUpdated += OnBannersUpdated;
        }

        protected override void OnDestroyModule()
        {
            D.bannerProvider.bannersUpdated -= OnBannersUpdated;
        }

        /// <summary>
        /// On a new game scene, the providers restart their cycle, every instance is destroyed and
        /// the shower stays hidden until OnPlayerLostAllLives activates it again.
        /// </summary>
        protected override void OnLoadedGameScene()
        {
            D.bannerProvider.ResetBanners();
            foreach (RectTransform instance in _bannerToInstance.Values)
            {
                Destroy(instance.gameObject);
            }
            _currentBanners.Clear();
            _bannerToInstance.Clear();
            gameObject.SetActive(false);
            _isVisible = true;
        }

        private void OnBannersUpdated()
        {
            UpdateIfShould();
        }

        protected override void OnOpenedFullscreenOverlay()
        {
            _isVisible = false;
        }

        protected override void OnClosedFullscreenOverlay()
        {
            _isVisible = true;
            
            if (_pendingUpdate)
            {
                UpdateIfShould();
            }
        }

        protected override void OnPlayerLostAllLives()
        {
            gameObject.SetActive(true);
            UpdateIfShould();
        }

        private void UpdateIfShould()
        {
            // The object is inactive after OnLoadedGameScene, and Unity can't start a coroutine on
            // an inactive object, so in that case the update is deferred.
            if (gameObject.activeInHierarchy && _isVisible)
            {
                List<Banner> resultingBanners = D.bannerProvider.GetBanners().ToList();
                // Stopping any running setup means only the newest list is animated. Instances the
                // stopped run left behind stay in _bannerToInstance for the new run to handle.
                StopAllCoroutines();
                StartCoroutine(SetupBanners(resultingBanners));
                _pendingUpdate = false;
            }
            else
            {
                _pendingUpdate = true;
            }
        }

        /// <summary>
        /// Each yield waits for its phase to finish before the next phase begins.
        /// </summary>
        private IEnumerator SetupBanners(List<Banner> resultingBanners)
        {
            CreateNewBanners(resultingBanners);
            yield return RemoveBanners(resultingBanners);
            yield return MoveStayingBanners(resultingBanners);
            yield return MoveInNewBanners(resultingBanners);
            DestroyRemovedBanners(resultingBanners);
            // _currentBanners changes only after every phase finishes, so an interrupted run
            // leaves the previous list as current.
            _currentBanners = resultingBanners;
        }

        private void CreateNewBanners(List<Banner> resultingBanners)
        {
            foreach (Banner toBeCreated in resultingBanners.Except(_currentBanners))
            {
                // A banner created by an interrupted run already has an instance, and that
                // instance is reused rather than duplicated.
                if (_bannerToInstance.ContainsKey(toBeCreated))
                {
                    continue;
                }
                // Instances start inactive and are filled by setup. MoveBanner activates them when
                // they slide in.
                RectTransform instance = Instantiate(toBeCreated.prefab, _bannerParent);
                instance.gameObject.SetActive(false);
                toBeCreated.setup.SafeInvoke(instance);
                _bannerToInstance.Add(toBeCreated, instance);
            }
        }

        private void DestroyRemovedBanners(List<Banner> resultingBanners)
        {
            // Every instance is checked, including one created by a setup cut short before it
            // became current.
            foreach (Banner toBeDestroyed in _bannerToInstance.Keys.Except(resultingBanners).ToList())
            {
                RectTransform instance = _bannerToInstance[toBeDestroyed];
                _bannerToInstance.Remove(toBeDestroyed);
                Destroy(instance.gameObject);
            }
        }

        private IEnumerator RemoveBanners(List<Banner> resultingBanners)
        {
            Coroutine lastCoroutine = null;
            
            // Covers every instance missing from the new list, not only those in _currentBanners,
            // so leftovers from an interrupted run fade as well.
            foreach (Banner toBeRemoved in _bannerToInstance.Keys.Except(resultingBanners))
            {
                lastCoroutine = FadeBannerOut(toBeRemoved);
            }

            // All fades share one duration, so waiting on the last one started is enough. With
            // nothing to remove, this yields null and waits one frame.
            yield return lastCoroutine;
        }

        private IEnumerator MoveStayingBanners(List<Banner> resultingBanners)
        {
            Coroutine lastCoroutine = null;
            
            foreach (Banner staying in _currentBanners.Intersect(resultingBanners))
            {
                lastCoroutine = MoveBanner(resultingBanners, staying, false);
            }

            yield return lastCoroutine;
        }

        private IEnumerator MoveInNewBanners(List<Banner> resultingBanners)
        {
            // Reversed so the lowest new banner drops first and each one above follows 0.15
            // seconds later. These tweens aren't awaited.
            foreach (Banner newBanner in resultingBanners.Except(_currentBanners).Reverse())
            {
                MoveBanner(resultingBanners, newBanner, true);
                yield return new WaitForSeconds(0.15f);
            }
        }

        private Coroutine FadeBannerOut(Banner banner)
        {
            RectTransform instance = _bannerToInstance[banner];
            CanvasGroup canvasGroup = instance.gameObject.GetOrAdd<CanvasGroup>();
            
            // beforeHide runs while the instance is still fully opaque, before the 0.5 second fade
            // to alpha 0 begins.
            banner.beforeHide.SafeInvoke(instance);
            
            return new CanvasGroupAlphaTween()
                .WithTarget(canvasGroup)
                .From(1f)
                .To(0f)
                .InDuration(0.5f)
                .WithEasing(EaseOutSine)
                .Run(this);
        }

        private Coroutine MoveBanner(List<Banner> resultingBanners, Banner banner, bool isNew)
        {
            RectTransform instance = _bannerToInstance[banner];
            instance.gameObject.SetActive(true);
            // A fade-out cut short by a newer update leaves the banner faded, so it is shown whole.
            CanvasGroup canvasGroup = instance.GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
            // Offsets grow downward. With banners 100 and 80 high and _spacing 10, the second
            // banner targets y -110, and when new it starts at parentHeight + 110 + 80, above the
            // parent.
            float parentHeight = _bannerParent.rect.height;
            float bannerHeight = instance.rect.height;

            float targetOffset = GetOffset(resultingBanners, banner);
            
            float fromYPos = isNew ? parentHeight + targetOffset + bannerHeight : instance.anchoredPosition.y;
            float toYPos = -targetOffset;
            
            // A staying banner already at its target gets no tween and returns a null Coroutine.
            if (Mathf.Approximately(fromYPos, toYPos))
            {
                return null;
            }

            float duration = 1f;

            BaseTween<RectTransform, Vector2> tween = new AnchoredPosTween()
                .WithTarget(instance)
                .From(instance.anchoredPosition.SetY(fromYPos))
                .To(instance.anchoredPosition.SetY(toYPos))
                .InDuration(duration)
                .WithEasing(EaseOutQuart);
            // Snapping first means an activated new banner is never drawn at its old position.
            tween.SnapToStart();
            return tween.Run(null);
        }

        /// <summary>
        /// Sums the height plus _spacing of every banner that comes before this one in the list,
        /// each of which has an instance by this point.
        /// </summary>
        private float GetOffset(List<Banner> resultingBanners, Banner banner)
        {
            float offset = 0f;

            for (int i = 0; i < resultingBanners.Count; i++)
            {
                Banner cur = resultingBanners[i];
                if (cur == banner)
                {
                    return offset;
                }

                RectTransform instance = _bannerToInstance[cur];
                float bannerHeight = instance.rect.height;
                offset += bannerHeight + _spacing;
            }

            // Reached only when the banner isn't in the list; returning 0 places it at the top.
            Log.Error("Something is horribly wrong with GetTargetYPos function in Banner Shower");
            return 0f;
        }
    }
}
