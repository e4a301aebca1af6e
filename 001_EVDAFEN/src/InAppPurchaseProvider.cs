/*
 * Four provider values, None first, taking implicit integers 0 to 3.
 */
using UnityEngine;

public enum InAppPurchaseProvider
{
    None,
    GooglePlay,
    Amazon,
    Itunes,
}
