/*
 * Bobs the object along _axis around its starting local position on a sine wave, with a random
 * phase so that several copies move out of step.
 */
using UnityEngine;

namespace Beldaria
{
    public class HoverBehaviour : MonoBehaviour
    {

        [SerializeField] 
        private float _magnitude;

        [SerializeField] 
        private float _frequence;

        [SerializeField] 
        private Vector3 _axis;

        [SerializeField] 
        private bool _useTimeScale;

        private Vector3 _startPos;
        private float _offset;

        private void Start()
        {
            _startPos = transform.localPosition;
            _offset = Random.Range(0, Mathf.PI * 2);
        }

        private void Update()
        {
            // Unscaled time keeps the bobbing going when Time.timeScale is zero.
            var time = _useTimeScale ? Time.time : Time.unscaledTime;
            // With _magnitude 0.5 and _axis up, the object moves between 0.5 below and 0.5 above
            // its start on y.
            var height = Mathf.Sin(_offset + time * _frequence) * _magnitude;
            transform.localPosition = _startPos + height * _axis;
        }
    }
}
