using System.Linq;
using UnityEngine;

namespace ProjectSwing.UI
{
    /// <summary>
    /// Ensures that all ui modules under this game object are activated.
    /// </summary>
    public class UIParent : MonoBehaviour
    {
        // --

        private void Awake()
        {
            // Passing true includes inactive children. Unity runs Awake only on active objects.
            var uiModules = GetComponentsInChildren<UIModule>(true);
            // Distinct, so an object that holds several modules is activated once.
            var uiModuleGameObjects = uiModules.Select(u => u.gameObject).Distinct();

            foreach (var uiModuleGameObject in uiModuleGameObjects)
            {
                uiModuleGameObject.SetActive(true);
            }
        }
    }
}
