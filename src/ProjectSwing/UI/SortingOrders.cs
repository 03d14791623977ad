/*
 * Sorting order constants that layer cosmetics around the player: SHIP_BACK (-100) sits behind
 * CHARACTER_BODY (0), and SHIP_FRONT (100) and CHARACTER_TOP (200) sit in front of it.
 */
using UnityEngine;

namespace ProjectSwing.UI
{
    public static class SortingOrders
    {
        public const int BEHIND_PLAYER = -200;

        public const int SHIP_BACK = -100;
        public const int CHARACTER_BODY = 0;
        public const int SHIP_FRONT = 100;
        public const int CHARACTER_TOP = 200;

        public const int IN_FRONT_OF_PLAYER = 500;

        public const int UI_LAYER_DIFFERENCE = 1000;
    }
}
