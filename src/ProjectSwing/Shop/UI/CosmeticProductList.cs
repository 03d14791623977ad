/*
 * Builds a recycling scroll list of cosmetics on the SRIA adapter, with subclasses choosing which
 * products to show and which one is equipped. After initialization it subscribes to product
 * updates and to shop open and close, refills the data and scrolls to the equipped item. Each
 * frame, Update finds the product nearest the viewport centre on x and exposes it as
 * currentProduct. When that product changes, Update raises productChanged and equips it through
 * D.shop if it is owned. Cells get a preview and a click-to-snap listener when shown, and lose
 * both when recycled.
 */
using System;
using System.Linq;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using ScrollRectItemsAdapter = frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.ScrollRectItemsAdapter.Util;
using Beldaria.Audio;
using Beldaria.Utility;
using ProjectSwing.Shop.Backend;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    [Serializable]
    public class CosmeticListParams : BaseParamsWithPrefabAndData<ICosmeticProduct>
    {
    }

    public class CosmeticListViewsHolder : ScrollRectItemsAdapter.BaseItemViewsHolder
    {
        public CosmeticProductItem      item;
        public Button       button;
        
        public override void CollectViews()
        {
            base.CollectViews();
            
            // Both components must sit on the root of the cell prefab.
            item    = root.GetComponent<CosmeticProductItem>();
            button  = root.GetComponent<Button>();
        }
    }

    public abstract class CosmeticProductList : ScrollRectItemsAdapter.SRIA<CosmeticListParams, CosmeticListViewsHolder>
    {
        /// <summary>
        /// Set only after Subscribe runs, so OnDestroy removes the handlers only if they were
        /// added.
        /// </summary>
        private bool                _didSubscribe;
        private ICosmeticProduct[]  _products;

        private float   _enableTime;
        /// <summary>
        /// Cleared while SelectRandomCosmetic snaps, so owned items passed on the way are not
        /// equipped.
        /// </summary>
        private bool    _equipOnScroll;
        
        protected abstract ICosmeticProduct[]  GetProducts();
        protected abstract ICosmeticProduct    GetEquippedProduct();

        public          ICosmeticProduct    currentProduct  { get; private set; }
        
        public event System.Action productChanged;
        
        protected override  void Start()
        {
            base.Start();
            D.InvokeWhenInitialized(Subscribe);
        }

        private void OnEnable()
        {
            _enableTime = Time.unscaledTime;
            // Resetting here keeps the browse sound silent for the first 0.5 seconds after
            // enabling and turns equipping on scroll back on.
            _equipOnScroll = true;
        }
        
        private void Subscribe()
        {
            D.shop.updatedProducts += UpdateProductList;
            D.gameEvents.openedShop += OnOpenedShop;
            D.gameEvents.closedShop += OnClosedShop;

            UpdateProductList();

            _didSubscribe = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (_didSubscribe)
            {
                D.shop.updatedProducts -= UpdateProductList;
                D.gameEvents.openedShop -= OnOpenedShop;
                D.gameEvents.closedShop -= OnClosedShop;
            }
        }
        
        private void OnClosedShop()
        {
            foreach (CosmeticListViewsHolder visibleItem in _VisibleItems)
            {
                visibleItem.item.preview.Remove();
            }
        }

        private void OnOpenedShop()
        {
            UpdateProductList();
        }

        private void UpdateProductList()
        {
            _Params.Data.Clear();
            _products = GetProducts();
            _Params.Data.AddRange(_products);
            // Rebuilds the cells for the new count, then scrolls to the index of the first
            // equipped product.
            ResetItems(_Params.Data.Count, false, false);

            int index = Array.IndexOf(_products, _products.First(p => p.IsEquipped()));
            ScrollTo(index, 0.5f, 0.5f);
        }
        
        protected override CosmeticListViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new CosmeticListViewsHolder();

            instance.Init(_Params.itemPrefab, itemIndex, true, true);
            
            return instance;
        }
        
        protected override void UpdateViewsHolder(CosmeticListViewsHolder newOrRecycled)
        {
            ICosmeticProduct product = _Params.Data[newOrRecycled.ItemIndex];
            newOrRecycled.item.preview.Setup(product);

            newOrRecycled.button.onClick.AddListener(() => SnapToIndex(newOrRecycled.ItemIndex));
        }

        protected override void OnBeforeRecycleOrDisableViewsHolder(CosmeticListViewsHolder inRecycleBinOrVisible, int newItemIndex)
        {
            inRecycleBinOrVisible.item.preview.Remove();
            // Without this, a recycled cell would keep the click listener from its previous index.
            inRecycleBinOrVisible.button.onClick.RemoveAllListeners();
        }

        protected override void Update()
        {
            base.Update();
            
            if (_VisibleItemsCount == 0)
            {
                return;
            }

            ICosmeticProduct previousProduct = currentProduct;

            // Integer division picks the middle visible cell: 5 visible gives index 2, and 4
            // visible also gives index 2.
            int centerIndex     = _VisibleItemsCount / 2;
            var centerItem      = _VisibleItems[centerIndex];

            int indexToCheck = centerItem.ItemIndex;
            Vector3 viewportDistance = _Params.viewport.position - centerItem.root.position;
            float itemWidth = GetItemWidth(centerItem);

            float itemLocalWidth = centerItem.root.GetComponent<RectTransform>().rect.width;
            // Converts contentSpacing from local to world units using the ratio of the cell's
            // world width to its local width.
            float sidePadding = _Params.contentSpacing * itemWidth / itemLocalWidth;

            // Example: world width 2, local width 200 and spacing 20 give sidePadding 0.2 and
            // frameSize 1.1; a centre offset above 1.1 on x moves the check to the previous index.
            float frameSize = (itemWidth / 2) + sidePadding/2;

            if (Mathf.Abs(viewportDistance.x) > frameSize)
            {
                indexToCheck--;
            }
            
            // When the decrement yields -1, WrapIndex turns it into the last product.
            currentProduct = _products[WrapIndex(indexToCheck)];

            if (previousProduct != currentProduct)
            {
                // Keeps the browse sound silent during the first 0.5 seconds after enabling, while
                // the list settles on the equipped item.
                if (Time.unscaledTime > _enableTime + 0.5f)
                {
                    Sounds.BrowseChar.Play();
                }
                
                productChanged?.SafeInvoke();

                if (currentProduct.IsOwned() && _equipOnScroll)
                {
                    D.shop.UseProduct(currentProduct);
                }
            }
        }

        private float GetItemWidth(CosmeticListViewsHolder item)
        {
            Vector3[] corners = new Vector3[4];
            item.root.GetComponent<RectTransform>().GetWorldCorners(corners);
            // World corners run bottom-left, top-left, top-right, bottom-right, so this gives the
            // width in world units.
            return corners[3].x - corners[0].x;
        }
        
        private int WrapIndex(int index)
        {
            // Corrects by one length only: with 5 products, -1 gives 4 and 5 gives 0.
            if (index < 0)
            {
                return _products.Length + index;
            }
            if (index >= _products.Length)
            {
                return index - _products.Length;
            }

            return index;
        }

        public void SelectRandomCosmetic()
        {
            // Candidates are owned products other than the equipped one; when there are none,
            // nothing happens.
            var canSwitchTo = _products.Where(p => p.IsOwned()).ToList();
            canSwitchTo.Remove(GetEquippedProduct());

            if (canSwitchTo.Count == 0)
            {
                return;
            }
            var newOne = canSwitchTo.GetRandomElement();
            newOne.Use();
            // The chosen product is equipped directly, and equipping on scroll is paused until the
            // snap's callback turns it back on.
            _equipOnScroll = false;
            SnapToIndex(Array.IndexOf(_products, newOne), () => _equipOnScroll = true);
        }
        
        private void SnapToIndex(int index, Action onDone = null)
        {
            SmoothScrollTo(index, 0.5f, 0.5f, 0.5f, null, true);
            if (onDone != null)
            {
                // The callback runs after 0.5 seconds, the same value passed to the scroll.
                StartCoroutine(CoroutineRunner.WaitCoroutine(onDone, 0.5f, false));
            }
        }
    }
}
