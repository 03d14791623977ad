/*
 * Holds the designer-set data for one spaceship as an asset: its prefab, name, description, visual
 * offset and rotation while swinging, all exposed read-only. SpaceshipProduct loads it from
 * Resources under Spaceships/ plus the product id.
 */
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
    [CreateAssetMenu(menuName = "Project Swing/Spaceship Information")]
    public class SpaceshipInformation : ScriptableObject, ICosmeticInformation
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField]private string      _itemName;
        [SerializeField]private string      _description;
        [SerializeField] private Vector2 _visualsOffset;
        [SerializeField] private float   _rotationWhileSwinging;
        
        public GameObject   prefab                  => _prefab;
        public string       itemName                => _itemName;
        public string       description             => _description;
        public Vector2      visualsOffset           => _visualsOffset;

        public float        rotationWhileSwinging   => _rotationWhileSwinging;
    }
}
