/*
 * Moves a UI element by a serialized offset on game start, optionally after a delay. With
 * _startInCurrentPos off, an element authored at (0, 0) with a _movement of (0, 100) starts at (0,
 * -100) and moves to (0, 0). With it on, the element starts at (0, 0) and moves to (0, -100).
 */
using Beldaria.Utility;
using ProjectSwing.UI.Transitions;
using UnityEngine;

namespace ProjectSwing.UI
{
    public class GameStartedAnimation : UIModule
    {
        [SerializeField] private Vector2 _movement;
        [SerializeField] private float _delay;
        [SerializeField] private float _duration = 0.5f;
        [SerializeField] private bool _startInCurrentPos;

        private AnchoredPosTransition _gameStartedTransition;
        private Coroutine _waitingCoroutine;

        public GameStartedAnimation()
        {
            KeepActiveInitially();
        }

        protected override void OnInitModule()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            
            Vector2 targetPos = rectTransform.anchoredPosition;
            Vector2 startPos = targetPos - _movement;
            
            _gameStartedTransition = new AnchoredPosTransition(_startInCurrentPos ? targetPos : startPos, 
                                                               _startInCurrentPos ? startPos : targetPos, 
                                                               rectTransform,
                                                               false,
                                                               duration: _duration);
            
            // Active state is not controlled, so this only places the element at its start; it
            // stays active.
            _gameStartedTransition.MoveOutInstantly();
        }

        protected override void OnGameStarted()
        {
            if (_delay > 0)
            {
                // Cancels a delayed move still pending, so a second game start within the delay
                // does not queue two.
                CoroutineRunner.Stop(_waitingCoroutine);
            
                _waitingCoroutine = CoroutineRunner.RunAfter(() => { _gameStartedTransition.MoveIn(); }, _delay);
            }
            else
            {
                _gameStartedTransition.MoveIn();
            }
        }
    }
}
