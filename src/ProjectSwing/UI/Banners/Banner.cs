/*
 * Holds one banner: the prefab to instantiate, a callback that fills the new instance, and an
 * optional callback run before that instance fades away.
 */
using System;
using UnityEngine;

namespace ProjectSwing.UI.Banners
{
    public class Banner
    {
        public RectTransform prefab { get; private set; }
        public Action<RectTransform> setup { get; private set; }
        public Action<RectTransform> beforeHide { get; private set; }

        public Banner(RectTransform prefab, Action<RectTransform> setup, Action<RectTransform> beforeHide = null)
        {
            this.prefab = prefab;
            this.setup = setup;
            this.beforeHide = beforeHide;
        }
    }
}
