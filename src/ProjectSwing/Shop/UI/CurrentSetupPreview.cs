/*
 * Mirrors the character and spaceship centred in the two lists onto purchase buttons, preview
 * copies and a two-line description. It rebuilds when either list changes product, when the save
 * changes while shown, or when the shop opens. It clears the previews when the shop closes.
 * Nothing is built until both lists report a current product.
 */
using System.Text;
using ProjectSwing.Initialization;
using ProjectSwing.Shop.Backend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    public class CurrentSetupPreview : DependentMonoBehaviour
    {
        [SerializeField] private CharacterList      _characterList;
        [SerializeField] private SpaceshipList      _spaceshipList;
        [SerializeField] private PurchaseButton     _characterButton;
        [SerializeField] private PurchaseButton     _spaceshipButton;
        [SerializeField] private CosmeticPreview    _characterPreview;
        [SerializeField] private CosmeticPreview    _spaceshipPreview;
        [SerializeField] private Text               _descriptionText;
        
        private ICosmeticProduct    _characterProduct;
        private ICosmeticProduct    _spaceshipProduct;

        protected override void DelayedAwake()
        {
            _characterList.productChanged += Setup;
            _spaceshipList.productChanged += Setup;
            D.saveBroadcaster.saveChanged += OnSaveChanged;
            D.gameEvents.openedShop += OnOpenedShop;
            D.gameEvents.closedShop += OnClosedShop;
            
            Setup();
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.saveBroadcaster.saveChanged -= OnSaveChanged;
            D.gameEvents.openedShop -= OnOpenedShop;
            D.gameEvents.closedShop -= OnClosedShop;
        }
        
        private void OnClosedShop()
        {
            _characterPreview.Remove();
            _spaceshipPreview.Remove();
        }

        private void OnOpenedShop()
        {
            Setup();
        }

        private void OnSaveChanged()
        {
            // Save changes are ignored while inactive; OnOpenedShop rebuilds once the shop opens
            // again.
            if (gameObject.activeInHierarchy)
            {
                Setup();
            }
        }
        
        private void Setup()
        {
            // The lists set currentProduct only in their Update, so calls made before that return
            // here.
            if (_characterList.currentProduct == null || _spaceshipList.currentProduct == null)
            {
                return;
            }
            
            _characterProduct   = _characterList.currentProduct;
            _spaceshipProduct   = _spaceshipList.currentProduct;
            
            _characterButton.Setup(_characterProduct);
            _spaceshipButton.Setup(_spaceshipProduct);
            
            _characterPreview.Setup(_characterProduct);
            _spaceshipPreview.Setup(_spaceshipProduct);
            
            SetupDescription();
        }
        
        private void SetupDescription()
        {
            var sb = new StringBuilder();

            // A secret product that is not owned shows ??? instead of its description; the
            // character line comes first, then the ship line.
            if (_characterList.currentProduct.model.status == ItemStatus.Secret && !_characterList.currentProduct.IsOwned())
            {
                sb.Append("???");
            }
            else
            {
                sb.Append(_characterList.currentProduct.information.description);
            }
            sb.Append("\n");

            if (_spaceshipList.currentProduct.model.status == ItemStatus.Secret && !_spaceshipList.currentProduct.IsOwned())
            {
                sb.Append("???");
            }
            else
            {
                sb.Append(_spaceshipList.currentProduct.information.description);
            }
            
            _descriptionText.text = sb.ToString();
        }
    }
}
