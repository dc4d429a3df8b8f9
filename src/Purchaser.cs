using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store side of in-app purchases: sets up the store's products from the PlayFab catalog, and
/// ends a purchase once PlayFab has validated it.
/// </summary>
public class Purchaser : MonoBehaviour
{
    #region OBJECTS

    public static Purchaser instance;

    public bool isPurchasingProduct;

    public List<Product> products;

    /// <summary>
    /// A Google Play receipt, as PlayFab validates it.
    /// </summary>
    public class GooglePurchase
    {
        public PayloadData PayloadData;
    }

    public class PayloadData
    {
        public string json;
        public string signature;
    }

    #endregion

    #region MONOBEHAVIORS

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    #endregion

    #region PURCHASES

    public void Initialize()
    {
        products = UnityPurchasing.Initialize(PlayfabDataStore.catalogItems.ConvertAll(item => item.ItemId));
    }

    public void PurchaseSuccessful(string productId)
    {
        Debug.Log(">PURCHASER: PURCHASE SUCCESSFUL: " + productId);

        isPurchasingProduct = false;
        PlayfabApiCalls.instance.PlayFabMadeIAPCloudScript();
    }

    #endregion
}
