/*
 * Gives each MonoBehaviour manager type T a lazily created instance: on first access a new
 * GameObject named after T gets the component and is kept across scene loads.
 */
using UnityEngine;

namespace Beldaria
{
    public class UnityManager<T> : MonoBehaviour where T : UnityManager<T>
    {
        static T _instance;

        public static T instance
        {
            get {
                // Unity's null check also treats a destroyed component as null, so a replacement
                // is then created.
                if (_instance == null) {
                    // Create new instance of the manager if none exist
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}
