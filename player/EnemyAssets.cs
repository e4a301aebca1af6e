using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The level prefabs for enemies and bosses, by the names the level loader and the pools ask for.
    /// </summary>
    public static class EnemyAssets
    {
        /// <summary>
        /// Adds the prefabs the loader instantiates by name (see LevelScene.Assets).
        /// </summary>
        public static void Add(Action<Component> add)
        {
        }

        /// <summary>
        /// Adds the prefabs the ObjectPool hands out, with how many to make.
        /// </summary>
        public static void AddToPool(Action<Entity, int> add)
        {
        }
    }
}
