// Stand-in for the SwiftShadows package (LostPolygon.SwiftShadows): the shadow is the renderer's
// own, nothing is drawn. Not the package itself.
using System.Collections.Generic;
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour { }
}

namespace LostPolygon.SwiftShadows.Internal
{
    // A Dictionary with the given comparer.
    public class ExposedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ExposedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
    }
}
