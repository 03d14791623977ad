/*
 * Shows a static copy of a cosmetic's prefab under this transform. Setup clones the prefab and
 * strips its scripts, 2D joints and 2D rigidbodies. It then gives every sprite an owned, secret or
 * not-owned material and moves it onto the UI sorting layer above the parent canvas. The chosen
 * product is kept so that a save change can rebuild the copy with updated ownership. FadeIn and
 * FadeOut tween the alpha of whatever sprites are under this transform when called.
 */
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using ProjectSwing.Shop.Backend;
using ProjectSwing.UI;
using UnityEngine;


namespace ProjectSwing.Shop.UI
{
    public class CosmeticPreview : DependentMonoBehaviour
    {
        private ICosmeticProduct    _currentProduct;

        private Material _ownedMaterial;
        private Material _notOwnedMaterial;
        private Material _secretMaterial;
        
        protected override void DelayedAwake()
        {
            _ownedMaterial      = Resources.Load<Material>("Materials/spriteOwned");
            _notOwnedMaterial   = Resources.Load<Material>("Materials/spriteNotOwned");
            _secretMaterial     = Resources.Load<Material>("Materials/spriteSecret");
        }

        protected override void NormalOnEnable()
        {
            // The save subscription is made only when D.didInit is set, and OnDisable checks the
            // same flag before removing it.
            if (D.didInit)
            {
                D.saveBroadcaster.saveChanged += OnSaveChanged;
            }
        }

        private void OnDisable()
        {
            if (D.didInit)
            {
                D.saveBroadcaster.saveChanged -= OnSaveChanged;
            }
        }

        private void OnSaveChanged()
        {
            Setup(_currentProduct);
        }
        
        public void Setup(ICosmeticProduct product)
        {
            _currentProduct = product;
            // A null product is stored, but the current copy is left in place.
            if (_currentProduct == null)
            {
                return;
            }

            Remove();
            
            GameObject previewObject = Instantiate(product.information.prefab, transform);
            // Removing scripts and physics leaves only the visuals, so the copy neither runs game
            // logic nor simulates inside the menu.
            MonoBehaviour[] monos = previewObject.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour mono in monos)
            {
                Destroy(mono);
            }

            Joint2D[] joints2D = previewObject.GetComponentsInChildren<Joint2D>();
            foreach (Joint2D joint2D in joints2D)
            {
                Destroy(joint2D);
            }

            Rigidbody2D[] rigidbodies2D = previewObject.GetComponentsInChildren<Rigidbody2D>();
            foreach (Rigidbody2D rigidbody2D in rigidbodies2D)
            {
                Destroy(rigidbody2D);
            }
            
            SpriteRenderer[] spriteRenderers = previewObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                // Ownership wins; an unowned item gets the secret material only when its status is
                // Secret.
                spriteRenderer.material     = product.IsOwned() ? _ownedMaterial : (product.model.status == ItemStatus.Secret ? _secretMaterial : _notOwnedMaterial);
                // Adding to the prefab's own order keeps the renderers' relative order while
                // lifting all of them above the canvas. Example: order 2 on a canvas at 10 becomes
                // 12 plus SortingOrders.UI_LAYER_DIFFERENCE.
                spriteRenderer.sortingOrder += GetComponentInParent<Canvas>().sortingOrder + SortingOrders.UI_LAYER_DIFFERENCE;
                spriteRenderer.sortingLayerName = "UI";
            }
        }

        public void Remove()
        {
            foreach (Transform child in transform)
            {
                // Destroy takes effect at the end of the frame, so the old children still exist
                // briefly after this call.
                Destroy(child.gameObject);
            }
        }
        
        public void FadeIn()
        {
            var tween = GetFadeTween();
            tween.Run();
        }
        
        public void FadeOut()
        {
            var tween = GetFadeTween();
            // Reversing the 0 to 1 tween fades from opaque to transparent over the same 0.5
            // seconds.
            tween.Reverse();
            tween.Run();
        }

        private SpriteAlphaTween GetFadeTween()
        {
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            
            return new SpriteAlphaTween()
                .WithTargets(spriteRenderers)
                .From(0)
                .To(1)
                .InDuration(0.5f)
                .WithEasing(Easing.EaseOutQuart);
        }
    }
}
