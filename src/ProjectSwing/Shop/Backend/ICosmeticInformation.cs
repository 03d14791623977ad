/*
 * Display data for a cosmetic item: its prefab, name and description.
 */
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
    public interface ICosmeticInformation
    {
        GameObject prefab { get; }
        string itemName { get; }
        string description { get; }
    }
}
