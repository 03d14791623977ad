// Stand-in for the frame8 scroll-list plugin: the params with a prefab and data, LazyList, and the extensions namespace.
using System;
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util
{
    [Serializable]
    public class BaseParamsWithPrefab : BaseParams
    {
        public RectTransform itemPrefab;

        internal override RectTransform ItemTemplate
        {
            get { return itemPrefab; }
        }
    }

    [Serializable]
    public class BaseParamsWithPrefabAndData<TData> : BaseParamsWithPrefab
    {
        public List<TData> Data = new List<TData>();
    }

    public class LazyList<T>
    {
    }
}

namespace frame8.Logic.Misc.Other.Extensions
{
    internal static class IntExtensions
    {
        public static int Wrap(this int index, int count)
        {
            return (index % count + count) % count;
        }
    }
}
