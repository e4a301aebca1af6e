/*
 * Four audience values, NONE through EVERYONE, numbered 0 to 3.
 */
using UnityEngine;

public enum FacebookSessionDefaultAudience
{
    NONE = 0,
    ONLY_ME = 1,
    FRIENDS = 2,
    EVERYONE = 3
}
