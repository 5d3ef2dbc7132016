/*
 * Caches each collider's renderer bounds in a map whose comparer hashes by instance ID. The first
 * request reads the renderer and stores the result. Later requests return the stored bounds, even
 * if the renderer has moved, until Clear empties the cache.
 */
using System.Collections.Generic;
using LostPolygon.SwiftShadows.Internal;
using UnityEngine;

namespace LostPolygon.SwiftShadows {
    public class ColliderToRendererBoundsCache {
        private readonly ExposedDictionary<Collider, Bounds> _map = new ExposedDictionary<Collider, Bounds>(new ColliderEqualityComparer());

        public bool GetRendererBoundsFromCollider(Collider collider, out Bounds bounds) {
            if (!_map.TryGetValue(collider, out bounds)) {
                Renderer renderer = collider.GetComponent<Renderer>();
                if (ReferenceEquals(renderer, null)) {
                    // Nothing is stored on this path, so a collider without a renderer is looked
                    // up again on every call.
                    return false;
                }

                bounds = renderer.bounds;
                _map.Add(collider, bounds);
            }

            return true;
        }

        public void Clear() {
            _map.Clear();
        }

        private sealed class ColliderEqualityComparer : IEqualityComparer<Collider> {
            public bool Equals(Collider x, Collider y) {
                return true;
            }

            public int GetHashCode(Collider obj) {
                return obj.GetInstanceID();
            }
        }
    }
}
