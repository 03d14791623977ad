// Stand-in for the frame8 scroll-list plugin (SRIA): lays out the visible item views in a looping row, scrolls to an index, recycles views.
using System;
using System.Collections.Generic;
using frame8.Logic.Misc.Other.Extensions;
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    [Serializable]
    public class BaseParams
    {
        public RectTransform viewport;
        public float contentSpacing;

        internal virtual RectTransform ItemTemplate
        {
            get { return null; }
        }
    }

    public class BaseItemViewsHolder
    {
        public RectTransform root;

        public int ItemIndex { get; set; }

        public virtual void CollectViews()
        {
        }

        public void Init(RectTransform rootPrefab, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = UnityEngine.Object.Instantiate(rootPrefab.gameObject).GetComponent<RectTransform>();
            ItemIndex = itemIndex;
            root.gameObject.SetActive(activateRootGameObject);
            if (callCollectViews)
            {
                CollectViews();
            }
        }
    }

    public abstract class SRIA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params;
        protected List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();
        private List<int> _slots = new List<int>();
        private readonly List<TItemViewsHolder> _disabled = new List<TItemViewsHolder>();
        private int _count;
        private float _scroll;
        private float _animFrom, _animTo, _animStart, _animDuration = -1;
        private Func<float, bool> _onProgress;

        protected int _VisibleItemsCount
        {
            get { return _VisibleItems.Count; }
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        protected virtual void OnBeforeRecycleOrDisableViewsHolder(TItemViewsHolder inRecycleBinOrVisible, int newItemIndex)
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void Update()
        {
            if (_animDuration < 0)
            {
                return;
            }
            float t = _animDuration > 0 ? Mathf.Clamp01((Time.unscaledTime - _animStart) / _animDuration) : 1f;
            _scroll = _animFrom + (_animTo - _animFrom) * t * t * (3f - 2f * t);
            if (t >= 1f)
            {
                _animDuration = -1;
            }
            Layout(false);
            if (_onProgress != null && !_onProgress(t))
            {
                _animDuration = -1;
            }
        }

        /// <summary>
        /// Only the new count is stored and every view is laid out again from scratch. This stub
        /// ignores contentPanelEndEdgeStationary and keepVelocity, whereas the plugin uses them to
        /// keep the content's end edge in place and to keep the current scroll velocity.
        /// </summary>
        public virtual void ResetItems(int count, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            _count = count;
            Layout(true);
        }

        public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0, float normalizedPositionOfItemPivotToUse = 0)
        {
            _animDuration = -1;
            _scroll = TargetScroll(itemIndex, normalizedOffsetFromViewportStart, normalizedPositionOfItemPivotToUse);
            Layout(false);
        }

        public virtual bool SmoothScrollTo(int itemIndex, float duration, float normalizedOffsetFromViewportStart = 0,
            float normalizedPositionOfItemPivotToUse = 0, Func<float, bool> onProgress = null, bool overrideCurrentScrollingAnimation = false)
        {
            if (_animDuration >= 0 && !overrideCurrentScrollingAnimation)
            {
                return false;
            }
            _animFrom = _scroll;
            _animTo = TargetScroll(itemIndex, normalizedOffsetFromViewportStart, normalizedPositionOfItemPivotToUse);
            _animStart = Time.unscaledTime;
            _animDuration = Mathf.Max(0f, duration);
            _onProgress = onProgress;
            return true;
        }

        private float ItemWidth
        {
            get { return _Params.ItemTemplate.rect.width; }
        }

        // The row loops, so the nearest copy of the item's slot is the target.
        private float TargetScroll(int itemIndex, float viewportOffset, float itemPivot)
        {
            float pitch = ItemWidth + _Params.contentSpacing;
            float target = itemIndex * pitch - viewportOffset * _Params.viewport.rect.width + itemPivot * ItemWidth;
            float loop = _count * pitch;
            return loop > 0 ? target + (float)Math.Round((_scroll - target) / loop) * loop : target;
        }

        // Slot k's left edge sits at the viewport's left edge + k * (width + spacing) - scroll; item index = k wrapped.
        private void Layout(bool reset)
        {
            Rect view = _Params.viewport.rect;
            Rect item = _Params.ItemTemplate.rect;
            float pitch = item.width + _Params.contentSpacing;
            var slots = new List<int>();
            if (_count > 0 && pitch > 0)
            {
                // This stub always loops the row and lays it out along x only. The plugin loops
                // only when its params ask for looping, and it also lays out vertical lists.
                for (int k = Mathf.FloorToInt((_scroll - item.width) / pitch) + 1; k * pitch - _scroll < view.width; k++)
                {
                    slots.Add(k);
                }
            }

            var leaving = new List<TItemViewsHolder>();
            var kept = new Dictionary<int, TItemViewsHolder>();
            for (int i = 0; i < _VisibleItems.Count; i++)
            {
                if (!reset && slots.Contains(_slots[i]))
                {
                    kept[_slots[i]] = _VisibleItems[i];
                }
                else
                {
                    leaving.Add(_VisibleItems[i]);
                }
            }

            var visible = new List<TItemViewsHolder>();
            foreach (int k in slots)
            {
                int index = k.Wrap(_count);
                TItemViewsHolder vh;
                if (!kept.TryGetValue(k, out vh))
                {
                    if (leaving.Count > 0)
                    {
                        vh = leaving[leaving.Count - 1];
                        leaving.RemoveAt(leaving.Count - 1);
                        OnBeforeRecycleOrDisableViewsHolder(vh, index);
                    }
                    else if (_disabled.Count > 0)
                    {
                        vh = _disabled[_disabled.Count - 1];
                        _disabled.RemoveAt(_disabled.Count - 1);
                        vh.root.gameObject.SetActive(true);
                    }
                    else
                    {
                        vh = CreateViewsHolder(index);
                        vh.root.SetParent(_Params.viewport, false);
                    }
                    vh.ItemIndex = index;
                    UpdateViewsHolder(vh);
                }
                vh.root.localPosition = new Vector3(view.x + k * pitch - _scroll - item.x, 0f, 0f);
                visible.Add(vh);
            }

            foreach (TItemViewsHolder vh in leaving)
            {
                OnBeforeRecycleOrDisableViewsHolder(vh, -1);
                vh.root.gameObject.SetActive(false);
                _disabled.Add(vh);
            }
            _VisibleItems = visible;
            _slots = slots;
        }
    }
}
