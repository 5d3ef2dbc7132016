// Stand-in for the PoolManager package (PathologicalGames): pools that reuse despawned instances.
// Not the package itself.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly List<(GameObject prefab, Transform instance)> instances = new List<(GameObject, Transform)>();

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        // A despawned instance of that prefab is reused, else a new one is made.
        public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            // Spawning sends no OnSpawned message and leaves new instances unparented, unlike the
            // package, which notifies each spawned instance and parents it under the pool's
            // transform.
            foreach (var (original, instance) in instances)
            {
                if (original == prefab && instance != null && !instance.gameObject.activeSelf)
                {
                    instance.position = position;
                    instance.rotation = rotation;
                    instance.gameObject.SetActive(true);
                    return instance;
                }
            }
            Transform spawned = Instantiate(prefab, position, rotation).transform;
            instances.Add((prefab, spawned));
            return spawned;
        }

        public void Despawn(Transform instance, float seconds)
        {
            if (seconds > 0f)
            {
                StartCoroutine(DespawnLater(instance, seconds));
            }
            else
            {
                Despawn(instance);
            }
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }

        // Deactivates it and sends OnDespawned to its components.
        void Despawn(Transform instance)
        {
            if (instance != null && instance.gameObject.activeSelf)
            {
                Engine.SendMessage(instance.gameObject, "OnDespawned");
                instance.gameObject.SetActive(false);
            }
        }
    }
}
