/*
 * Sets global shader colors from camera height. The sky is split into bands 600 units tall, and
 * each band gets a randomly chosen entry from _gradients. The top, bottom and star colors blend
 * from one band's gradient to the next as the camera climbs. The chosen sequence grows on demand
 * and is cleared whenever a game scene loads, so each scene gets a fresh random order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Effects
{
    public class GradientColorer : DependentMonoBehaviour
    {
        [Serializable]
        private struct Gradient
        {
            public Color topColor;
            public Color bottomColor;
            public Color starColor;
        }

        private const float DIST_BETWEEN_GRADIENTS = 600;

        [SerializeField]
        private Gradient[] _gradients;

        private Color _bottomColor;
        private Color _topColor;
        private Color _starColor;

        private int _bottomColorProperty;
        private int _topColorProperty;
        private int _starColorProperty;

        private Transform _mainCamTransform;

        /// <summary>
        /// Maps each band index to a gradient index: entry i is the gradient used for band i.
        /// </summary>
        private readonly List<int> _chosenGradients = new List<int>();

        protected override void DelayedAwake()
        {
            _bottomColorProperty = Shader.PropertyToID("_GlobalBottomColor");
            _topColorProperty = Shader.PropertyToID("_GlobalTopColor");
            _starColorProperty = Shader.PropertyToID("_GlobalStarColor");

            Reset();
            D.gameEvents.loadedGameScene += Reset;
        }

        private void Reset()
        {
            _chosenGradients.Clear();
            // Camera.main is looked up again because a newly loaded scene can bring a new main
            // camera.
            _mainCamTransform = Camera.main.transform;
            // Runs one update straight away, so the globals are set before the next frame.
            DelayedUpdate();
        }

        private void SetShaderGlobals()
        {
            Shader.SetGlobalColor(_bottomColorProperty, _bottomColor);
            Shader.SetGlobalColor(_topColorProperty, _topColor);
            Shader.SetGlobalColor(_starColorProperty, _starColor);
        }

        protected override void DelayedUpdate()
        {
            // Uses Unity's overloaded bool check, so a destroyed camera also skips the update.
            if (!_mainCamTransform) return;
            
            // Heights below zero are clamped to band 0. For example, y = 1500 gives index 2 and f
            // = (1500 - 1200) / 600 = 0.5.
            var index = Mathf.FloorToInt(_mainCamTransform.position.y / DIST_BETWEEN_GRADIENTS);
            index = Mathf.Max(0, index);

            var f = (_mainCamTransform.position.y - DIST_BETWEEN_GRADIENTS * index) / DIST_BETWEEN_GRADIENTS;
            // The eased factor blends band index into band index + 1. At f = 0.5 ease-in-out-quad
            // gives 0.5, so the colors sit halfway between the two gradients.
            var easeF = EasingMethods.EaseInOutQuad(0, 1, f);

            var gradientA = GetGradient(index);
            var gradientB = GetGradient(index + 1);
            _bottomColor = Color.Lerp(gradientA.bottomColor, gradientB.bottomColor, easeF);
            _topColor = Color.Lerp(gradientA.topColor, gradientB.topColor, easeF);
            _starColor = Color.Lerp(gradientA.starColor, gradientB.starColor, easeF);
            SetShaderGlobals();
        }

        private Gradient GetGradient(int index)
        {
            // Fills the sequence up to index, so asking for band 3 on an empty list draws bands 0
            // through 3 in order.
            while (_chosenGradients.Count <= index)
            {
                int gradientIndex;
                if (_chosenGradients.Count == 0)
                {
                    // The first band can use any gradient.
                    gradientIndex = UnityEngine.Random.Range(0, _gradients.Length);
                }
                else
                {
                    var candidates = Enumerable.Range(0, _gradients.Length).ToList();
                    // Every later band is drawn from all gradients except the previous band's, so
                    // two adjacent bands never share one.
                    candidates.Remove(_chosenGradients.Last());
                    gradientIndex = candidates.GetRandomElement();
                }
                _chosenGradients.Add(gradientIndex);
            }

            var colorIndex = _chosenGradients[index];
            return _gradients[colorIndex];
        }
    }
}
