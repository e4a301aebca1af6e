using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The level prefabs for the Starfighter and Matrix modes and the level mechanics, by the names the level loader and the pools ask for.
    /// </summary>
    public static class ModeAssets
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
