// Small working replacement for PathologicalGames' PoolManager: a named pool spawns a playing copy
// of a sound.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
    public static class PoolManager {
        public static readonly Pools Pools = new Pools();
    }

    public class Pools {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();
        public SpawnPool this[string name] => _pools.TryGetValue(name, out var pool) ? pool : _pools[name] = new SpawnPool();
    }

    public class SpawnPool {
        public AudioSource Spawn(AudioSource prefab) {
            var copy = Object.Instantiate(prefab);
            copy.Play();
            return copy;
        }
    }
}
