// Stand-in for the SwiftShadows package (IxdaRen.SwiftShadows): the shadow is the renderer's own,
// nothing is drawn. Not the package itself.
using System.Collections.Generic;
using UnityEngine;

namespace IxdaRen.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour { }
}

namespace IxdaRen.SwiftShadows.Internal
{
    // A Dictionary with the given comparer.
    public class ExposedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ExposedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
    }
}
