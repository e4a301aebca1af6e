/*
 * Two queue modes: Flush is 0 and Add follows as 1.
 */
using UnityEngine;

public enum TTSQueueMode
{
    Flush = 0,
    Add
}
