/*
 * Sells gold packs and a starter pack through Unity IAP and records what was bought in
 * PlayerPrefs. Start begins asynchronous store setup, registering every pack as a consumable.
 * OnInitialized then stores the controller and extension provider in static fields. Buy methods
 * and RestorePurchases do nothing but log until both fields are set. The store reports completed
 * purchases to ProcessPurchase, which adds gold and sets the NoAds flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UnityIAP : MonoBehaviour, IStoreListener
{
    
    public static string kProductIDConsumable =   "consumable";   
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription"; 

    /// <summary>
    /// Store product IDs, registered in InitializePurchasing and matched exactly (ordinal
    /// comparison) in ProcessPurchase.
    /// </summary>
    public static string Buy_12_Gold="12_gold";
    public static string Buy_39_Gold = "39_gold";
    public static string Buy_125_Gold = "125_gold";
    public static string Buy_250_Gold = "250_gold";
    public static string Buy_720_Gold = "720_gold";
    public static string Buy_StarterPack = "starter";

  
  	/// <summary>
  	/// Static, so every instance shares them; they are set only in OnInitialized, and IsInitialized
  	/// requires both to be non-null.
  	/// </summary>
  	private static IStoreController m_StoreController;
  private static IExtensionProvider m_StoreExtensionProvider; 

	public static UnityIAP Instance { get; set; }

	
	void Awake()
	{
		// The first instance to wake keeps Instance; later instances leave it unchanged but still
		// run Start.
		if (Instance != null) 
		{
			return;
		}

		Instance = this;

	}

  void Start()
  {
    // If we haven't set up the Unity Purchasing reference
    if (m_StoreController == null)
    {
      // Begin to configure our connection to Purchasing
      InitializePurchasing();
    }
  }

  public void InitializePurchasing() 
  {
    // If we have already connected to Purchasing ...
    if (IsInitialized())
    {
      // ... we are done here.
      return;
    }

    // Create a builder, first passing in a suite of Unity provided stores.
    var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.

    builder.AddProduct(Buy_12_Gold, ProductType.Consumable);
    builder.AddProduct(Buy_39_Gold, ProductType.Consumable);
    builder.AddProduct(Buy_125_Gold, ProductType.Consumable);
    builder.AddProduct(Buy_250_Gold, ProductType.Consumable);
    builder.AddProduct(Buy_720_Gold, ProductType.Consumable);
    builder.AddProduct(Buy_StarterPack, ProductType.Consumable);

    // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
    // and this class' instance. Expect a response either in OnInitializeFailed or OnInitialized.
    UnityPurchasing.Initialize(this, builder);
  }

	/// <summary>
	/// Callers must wait until OnInitialized has run, because the controller is read here without a
	/// check. On Android, ILS, USD and EUR codes become symbols placed after the price, e.g.
	/// localizedPrice 4.99 with USD gives "4.99$". Other codes are appended unchanged. Every other
	/// platform gets a fixed string.
	/// </summary>
	public string GetPrice(string namePrice)
	{
		if(Application.platform ==RuntimePlatform.Android)
    {
      var currency=m_StoreController.products.WithID(namePrice).metadata.isoCurrencyCode;

      if (currency.Equals("ILS"))
         currency = "₪";

      if (currency.Equals("USD"))
        currency = "$";

      if (currency.Equals("EUR"))
        currency = "€";

      return m_StoreController.products.WithID(namePrice).metadata.localizedPrice.ToString()+currency;
    }
		else return "0.99$";
	}
  private bool IsInitialized()
  {
   
    return m_StoreController != null && m_StoreExtensionProvider != null;
  }


  public void BuyNonConsumable()
  {
    BuyProductID(kProductIDNonConsumable);
  }
    public void Buy12Gold()
    {
        BuyProductID(Buy_12_Gold);
    }
    public void Buy39Gold()
    {
        BuyProductID(Buy_39_Gold);
    }
    public void Buy125Gold()
    {
        BuyProductID(Buy_125_Gold);
    }
    public void Buy250Gold()
    {
        BuyProductID(Buy_250_Gold);
    }
    public void Buy720Gold()
    {
        BuyProductID(Buy_720_Gold);
    }
	public void StarterPack()
	{
		BuyProductID (Buy_StarterPack);
        
	}

	/// <summary>
	/// Purchase only starts the store flow; the outcome arrives later in ProcessPurchase or
	/// OnPurchaseFailed.
	/// </summary>
	private void BuyProductID(string productId)
  {
    
    if (IsInitialized())
    {
     
      Product product = m_StoreController.products.WithID(productId);

      if (product != null && product.availableToPurchase)
      {
        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
        m_StoreController.InitiatePurchase(product);
      }
      else
      {
        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
      }
    }
    else
    {
      Debug.Log("BuyProductID FAIL. Not initialized.");
    }
  }



  // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
  // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
  public void RestorePurchases()
  {
    if (!IsInitialized())
    {
      Debug.Log("RestorePurchases FAIL. Not initialized.");
      return;
    }


    // Explicit restoration runs only on iOS and macOS players; other platforms just log.
    if (Application.platform == RuntimePlatform.IPhonePlayer || 
      Application.platform == RuntimePlatform.OSXPlayer)
    {
      Debug.Log("RestorePurchases started ...");

      var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
      // The callback's result only reports whether the restore request succeeded; restored
      // products themselves arrive through ProcessPurchase.
      apple.RestoreTransactions((result) => {
        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
      });
    }
    else
    {
      Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }
  }


  //  
  // --- IStoreListener
  //

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
  {
    Debug.Log("OnInitialized: PASS");

    // Setting both fields here is what makes IsInitialized true and unlocks buying and restoring.
    m_StoreController = controller;
    m_StoreExtensionProvider = extensions;
  }


  public void OnInitializeFailed(InitializationFailureReason error)
  {
    // On failure the fields stay null, so every later buy or restore call logs and returns.
    Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
  }

  

	/// <summary>
	/// Each known product adds a fixed gold amount to the stored total. Every known product also
	/// sets NoAds to 1. For example, Gold 40 plus a 39_gold purchase gives 98. The amounts are 16,
	/// 58, 187, 375 and 1080 for the gold packs, and 100 for the starter pack.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (String.Equals(args.purchasedProduct.definition.id, Buy_12_Gold, StringComparison.Ordinal))
		{
            PlayerPrefs.SetInt("NoAds",1);
            PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 16);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
            PlayerPrefs.SetInt("NoAds", 1);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, Buy_39_Gold, StringComparison.Ordinal))
		{
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerPrefs.SetInt("NoAds", 1);
            PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 58);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
        }
		else if (String.Equals(args.purchasedProduct.definition.id, Buy_125_Gold, StringComparison.Ordinal))
		{
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerPrefs.SetInt("NoAds", 1);
            PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 187);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
        }
		else if (String.Equals(args.purchasedProduct.definition.id, Buy_250_Gold, StringComparison.Ordinal))
		{
            PlayerPrefs.SetInt("NoAds", 1);
            PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 375);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
        }
		else if (String.Equals(args.purchasedProduct.definition.id, Buy_720_Gold, StringComparison.Ordinal))
		{
            PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 1080);
            PlayerPrefs.SetInt("NoAds", 1);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
        }
		else if (String.Equals(args.purchasedProduct.definition.id, Buy_StarterPack, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + 100);
            PlayerPrefs.SetInt("NoAds", 1);
            // The StarterPack key is written only here, alongside the gold and NoAds changes.
            PlayerPrefs.SetInt("StarterPack", 1);
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayBuySound();
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

        }
		// Complete is returned for every product, unrecognized ones included, so the store treats
		// each delivery as finished and does not send it again.
		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Logs the store-specific ID rather than the general product ID.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", 
			product.definition.storeSpecificId, failureReason));
	}
}
