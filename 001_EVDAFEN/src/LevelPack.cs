/*
 * Two pack values with explicit integers: Original 0, Extended 1.
 */
using UnityEngine;

public enum LevelPack
{
    Original = 0,
    Extended = 1,
}
