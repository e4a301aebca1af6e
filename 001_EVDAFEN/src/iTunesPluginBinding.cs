/*
 * Factory that hands out a DummyPurchaseManager as the purchase manager.
 */
using UnityEngine;
using EVDAFEN;

public class iTunesPluginBinding {
    public static PurchaseManager CreatePurchaseManager() { return new DummyPurchaseManager(); }
}
