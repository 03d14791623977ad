/*
 * Asset holding a character's prefab, name, description and trail object, exposed read-only
 * through ICosmeticInformation; CharacterProduct loads one by id from a Characters folder under
 * Resources.
 */
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
    
    [CreateAssetMenu(menuName="Project Swing/Character Information")]
    public class CharacterInformation : ScriptableObject, ICosmeticInformation
    {
        // Exposed fields

        [SerializeField] private GameObject _prefab;

        [SerializeField] private string _itemName;

        [SerializeField] private string _description;
        
        [SerializeField] private GameObject _trail;
        
        // Shared property

        public GameObject	prefab { get { return _prefab; } }

        public string		itemName { get { return _itemName; } }

        public string		description { get { return _description; } }
        
        public GameObject trail {get {return _trail;}}
    }
}
