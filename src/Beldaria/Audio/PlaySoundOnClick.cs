/*
 * Plays the serialized clip configuration each time the event system reports a pointer click on
 * this object.
 */
using Beldaria.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Beldaria.Audio
{
    public class PlaySoundOnClick : MonoBehaviour, IPointerClickHandler
    {

        [SerializeField]
        ClipConfiguration _clip;

        public void OnPointerClick(PointerEventData eventData)
        {
            _clip.Play();
        }
    }
}
