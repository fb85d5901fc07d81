// Stand-in for Ultimate Mobile's billing (UM_InAppPurchaseManager): a purchase is not paid and nothing is owned unless a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_InAppProduct
{
    public string id;
    public float ActualPriceValue;
    public string CurrencyCode;
}

public class GooglePurchaseTemplate
{
    public string PackageName;
    public string SKU;
    public string Token;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
    public GooglePurchaseTemplate Google_PurchaseInfo;
}

public class UM_InAppPurchaseManager
{
    // Set only by a test's own call: the next Purchase is paid (then the switch turns off again).
    public static bool TestPaysNextPurchase;

    private static UM_InAppPurchaseManager client;

    static UM_InAppPurchaseManager() { PlayerLoop.OnReset += () => { client = null; TestPaysNextPurchase = false; }; }

    public static UM_InAppPurchaseManager Client { get { return client ?? (client = new UM_InAppPurchaseManager()); } }

    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public bool IsConnected { get; private set; }
    public readonly List<string> Owned = new List<string>();

    public void Connect()
    {
        IsConnected = true;
    }

    public bool IsProductPurchased(string productId)
    {
        return Owned.Contains(productId);
    }

    public void Purchase(string productId)
    {
        bool paid = TestPaysNextPurchase;
        TestPaysNextPurchase = false;
        if (paid)
        {
            Owned.Add(productId);
        }
        var result = new UM_PurchaseResult
        {
            isSuccess = paid,
            product = new UM_InAppProduct { id = productId, CurrencyCode = "USD" },
            Google_PurchaseInfo = new GooglePurchaseTemplate { PackageName = "com.example.cattower", SKU = productId, Token = paid ? Guid.NewGuid().ToString("N") : string.Empty }
        };
        OnPurchaseFinished?.Invoke(result);
    }
}
