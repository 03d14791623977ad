using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class ExtendedGraphicRaycaster : GraphicRaycaster
    {
        /// <summary>
        /// LayerMask.NameToLayer returns -1 when no layer has this name.
        /// </summary>
        private const string EAT_INPUT_LAYER_NAME = "EatInput";

        /// <summary>
        /// Nullable so the lookup runs once, even when the result is -1.
        /// </summary>
        private static int? EatInputLayerValue;

        private static GameObject CurrentTarget;
        private static GameObject InputEater;

        private static int CurrentTargetOriginalLayer;

        /// <summary>
        /// Restricts UI hits through static state shared by every instance. While CurrentTarget is
        /// set, Raycast keeps only results on the "EatInput" layer. OnlyAllowHittingObject moves
        /// one target onto that layer and remembers its old layer so AllowHittingAllObjects can
        /// restore it. EatAllInput instead points CurrentTarget at a persistent "Input Eater"
        /// object, so only objects already on the layer pass. StopEatingAllInput clears only that
        /// mode and leaves a single-object restriction in place.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (EatInputLayerValue == null)
            {
                EatInputLayerValue = LayerMask.NameToLayer(EAT_INPUT_LAYER_NAME);
            }

            base.Raycast(eventData, resultAppendList);

            // Iterates a copy because results are removed from the list being enumerated.
            foreach (RaycastResult result in resultAppendList.ToArray())
            {
                // The whole list is filtered, including any results it held before base.Raycast
                // appended this raycaster's own.
                if (CurrentTarget != null && result.gameObject.layer != EatInputLayerValue.Value)
                {
                    resultAppendList.Remove(result);
                }
            }
        }

        public static void OnlyAllowHittingObject(GameObject target)
        {
            if (EatInputLayerValue == null)
            {
                EatInputLayerValue = LayerMask.NameToLayer(EAT_INPUT_LAYER_NAME);
            }

            // Restoring the previous target first means its true layer is saved and only one
            // object is moved at a time.
            AllowHittingAllObjects();

            CurrentTargetOriginalLayer = target.layer;
            target.layer = EatInputLayerValue.Value;
            CurrentTarget = target;
        }

        public static void AllowHittingAllObjects()
        {
            // The eater was created on the EatInput layer, so it is only released, never given a
            // layer back.
            if (CurrentTarget != null && CurrentTarget != InputEater)
            {
                CurrentTarget.layer = CurrentTargetOriginalLayer;
                CurrentTarget = null;
            }
            else if (CurrentTarget == InputEater)
            {
                CurrentTarget = null;
            }
        }

        public static void EatAllInput()
        {
            if (EatInputLayerValue == null)
            {
                EatInputLayerValue = LayerMask.NameToLayer(EAT_INPUT_LAYER_NAME);
            }

            if (InputEater == null)
            {
                InputEater = new GameObject("Input Eater");
                InputEater.layer = EatInputLayerValue.Value;
                // DontDestroyOnLoad keeps the object alive across scene loads, so the static
                // reference stays valid.
                DontDestroyOnLoad(InputEater);
            }

            // A target set before gets its own layer back, so it is eaten like everything else.
            AllowHittingAllObjects();
            CurrentTarget = InputEater;
        }

        public static void StopEatingAllInput()
        {
            // Clears only the eat-all mode; a target set by OnlyAllowHittingObject is left alone.
            if (CurrentTarget == InputEater)
            {
                CurrentTarget = null;
            }
        }
    }
}
