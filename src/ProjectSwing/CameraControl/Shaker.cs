/*
 * Shakes a Transform around its starting position using Perlin noise over a set duration. An
 * Interpolator coroutine runs t from 0 to 1 and calls the private Shake(float) at each step. The
 * public Shake stops any shake in progress, records the start position, seeds a random noise
 * offset and starts the coroutine. StopShake restores the start position, and isShaking is cleared
 * either there or by the interpolator's finishedAction.
 */
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.CameraControl
{
    public class Shaker
    {
        private readonly Transform _target;
        private readonly Interpolator _interpolator;

        private Vector3 _startPos;
        private Vector2 _randomPerlinOffset;
        private float _magnitude;
        private float _frequency;
        private Coroutine _shakeCoroutine;

        public Shaker(Transform target)
        {
            _target = target;
            _interpolator = new Interpolator(Shake)
            {
                start = 0,
                end = 1,
                capDeltaTime = true,
                finishedAction = () => { isShaking = false; }
            };
        }

        public bool isShaking { get; private set; }

        public void Shake(float magnitude, float frequency, float duration)
        {
            // Stopping first puts the target back at the old start position, so a shake begun
            // during another one does not take a displaced position as its origin.
            StopShake();
            
            _interpolator.duration = duration;
            _magnitude = magnitude;
            _frequency = frequency;
            _randomPerlinOffset = new Vector2(Random.value * 100, Random.value * 100);
            _startPos = _target.position;
            isShaking = true;

            _shakeCoroutine = CoroutineRunner.Start(_interpolator.Interpolate());
        }

        public void StopShake()
        {
            if (isShaking)
            {
                _target.position = _startPos;
                CoroutineRunner.Stop(_shakeCoroutine);
                isShaking = false;
            }
        }

        private void Shake(float t)
        {
            float easedT;
            // The envelope ramps in over the first 10% of progress, holds at 1 until 80%, then
            // ramps out over the last 20%. For example, t = 0.9 is halfway through the ease-out.
            if (t < 0.1f)
                easedT = Easing.EaseInSine(0, 1, t / 0.1f);
            else if (t > 0.8f)
                easedT = Easing.EaseOutSine(1, 0, (t - 0.8f) / 0.2f);
            else
                easedT = 1;

            // The noise position also scales with easedT, so during the ramps the wobble slows as
            // well as shrinks.
            var pos = t * _frequency * easedT;
            // PerlinNoise is mapped from about 0..1 to -1..1 to centre the offset. X and Y sample
            // along different axes of the noise, so they move independently.
            var xPer = Mathf.PerlinNoise(_randomPerlinOffset.x + pos, _randomPerlinOffset.y) * 2 - 1;
            var yPer = Mathf.PerlinNoise(_randomPerlinOffset.x, _randomPerlinOffset.y + pos) * 2 - 1;
        
            _target.SetPosY(_startPos.y + yPer * easedT * _magnitude);
            _target.SetPosX(_startPos.x + xPer * easedT * _magnitude);
        }
    }
}
