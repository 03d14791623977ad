/*
 * A button that opens the basic gift window. It is shown only while the player owns at least one
 * basic gift and displays that count. It refreshes whenever the save broadcaster reports a change
 * to owned gifts. While enabled it pulses: the background ping-pongs toward orange and the icon
 * toward 1.28 times its scale, each over one second.
 */
using ProjectSwing.Gifts.Backend;
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;
using Beldaria;
using Beldaria.Utility;
using RenveVex.Tweening;
using Beldaria.Tweening.Tweens;
using static Beldaria.Utility.Easing;

namespace ProjectSwing.UI.Buttons
{
    public class GiftButton : DependentMonoBehaviour
    {
        [SerializeField] private Text _amountText;
        [SerializeField] private Graphic _background;
        [SerializeField] private Graphic _icon;

        private GraphicColorTween _colorTween;
        private LocalScaleTween _iconScaleTween;

        protected override void DelayedAwake()
        {
            GetComponent<Button>().onClick.AddListener(
                () => D.gameEvents.InvokeOpenedGiftWindow(GiftType.Basic));
            D.saveBroadcaster.ownedGiftsChanged += UpdateState;
            
            // Runs before the tweens are built, and it may deactivate the object right away when
            // no gifts are owned.
            UpdateState();

            // From captures the background color and icon scale at this moment as the rest state
            // of the pulse.
            _colorTween = new GraphicColorTween()
            .WithTarget(_background)
            .From(_background.color)
            .To(new Color(1f, 0.7f, 0f))
            .InDuration(1f)
            .WithEasing(EaseInOutSine)
            .WithPlayMode(PlayMode.PingPong);

            _iconScaleTween = new LocalScaleTween()
            .WithTarget(_icon.transform)
            .From(_icon.transform.localScale)
            .To(_icon.transform.localScale * 1.28f)
            .InDuration(1f)
            .WithEasing(EaseInOutSine)
            .WithPlayMode(PlayMode.PingPong);
        }

        protected override void DelayedOnEnable()
        {
            _colorTween.Run(this);
            _iconScaleTween.Run(this);
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.saveBroadcaster.ownedGiftsChanged -= UpdateState;
        }

        private void UpdateState()
        {
            // A count of 0 hides the button, and any positive count shows it.
            int ownedBasicGifts = D.saveState.ownedGifts.GetIfExists(GiftType.Basic);
            _amountText.text = ownedBasicGifts.ToString();
            gameObject.SetActive(ownedBasicGifts > 0);
        }
    }
}
