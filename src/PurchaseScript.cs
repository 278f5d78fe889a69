/*
 * Acts as the Unity IAP store listener and grants the products described in DataManager.
 * Initialize records the owning interface and builds the store from DataManager's product list.
 * Buy and RestorePurchases start operations whose outcomes land in purchaseState and restoreState
 * for callers to poll. Failures found before the store is reached also open a dialog.
 * ProcessPurchase applies unlocks, points and flags and persists each of them to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseScript : MonoBehaviour, IStoreListener
{
	private IStoreController store;
	private IExtensionProvider extProvider;

	private InteractableInterface parentInterface;

	public GameObject dialogPrefab;

	public AudioClip buySfx;
	
	/// <summary>
	/// purchaseState is 0 while pending or idle, 1 when granted, -1 when failed or unknown, and -2
	/// when the store is not ready or the product is unavailable. restoreState is 1 on success, -1
	/// on failure or an unsupported platform, and -2 when the store is not ready.
	/// </summary>
	public int purchaseState;
	public int restoreState;

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("Store initialized.");
		store = controller;
		extProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Store not initialized: " + error);
	}
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log(i + " not purchased: " + p);
		purchaseState = -1;
	}
	
	/// <summary>
	/// Matches the purchased store identifier against each DataManager product and applies the
	/// first match. Complete is returned for unknown products too, so the store treats the
	/// transaction as finished either way.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		for(int i=0; i<DataManager.numProducts; i++)
		{
			if(e.purchasedProduct.definition.id.Equals(DataManager.productData[i].prodIdentifier))
			{
				for(int j=0;j<DataManager.productData[i].unlockSongs.Length;j++)
				{
					int k = DataManager.FindSongFromID(DataManager.productData[i].unlockSongs[j]);
					DataManager.songData[k].unlocked = true;
					// Each unlocked song gets 4 charts if ecsUnlocked is set, else 3. A
					// "<songID>_unlocked" key keeps the unlock across restarts.
					DataManager.songData[k].chartsUnlocked = DataManager.songData[k].ecsUnlocked ? 4 : 3;
					PlayerPrefs.SetInt(DataManager.productData[i].unlockSongs[j] + "_unlocked", 1);
				}

				for(int j=0; j<DataManager.productData[i].addItems.Length; j++)
				{
					if(DataManager.productData[i].addItems[j].addType == "songpoints")
					{
						Session.songPoints += DataManager.productData[i].addItems[j].addAmount;
						PlayerPrefs.SetInt("points", Session.songPoints);
					}
					else if(DataManager.productData[i].addItems[j].addType == "premierestatus")
					{
						DataManager.isPremiere = true;
						PlayerPrefs.SetInt("premiere", 1);
					}
				}

				// Consumables can be bought again, so only other types are marked purchased. The
				// saved key is built from prodID, while matching uses prodIdentifier.
				if(DataManager.productData[i].type != "consumable")
				{
					DataManager.productData[i].purchased = true;
					PlayerPrefs.SetInt(DataManager.productData[i].prodID + "_purchased", 1);
				}

				PlayerPrefs.Save();

				Debug.Log(e.purchasedProduct.definition.id + " purchased.");
				purchaseState = 1;
				// parentInterface is set only by Initialize, which therefore has to run before any
				// purchase completes.
				parentInterface.GetComponent<AudioSource>().PlayOneShot(buySfx);
				return PurchaseProcessingResult.Complete;
			}
		}
		Debug.Log("Purchase failed. Unknown product.");
		purchaseState = -1;
		return PurchaseProcessingResult.Complete;
	}
	
	bool initialized
	{
		// Both values are assigned only in OnInitialized, so this becomes true once the store has
		// finished starting.
		get { return (store != null) && (extProvider != null); }
	}
	
	public void Buy(DataManager.ProductRecord record)
	{
		purchaseState = 0;
		if(initialized)
		{
			string prodId = record.prodIdentifier;
			Product prod = store.products.WithID(prodId);
			if(prod != null && prod.availableToPurchase)
			{
				store.InitiatePurchase(prod);
			}
			else
			{
				Debug.Log("Purchase failed. Unknown product.");
				purchaseState = -2;
				DialogController dialog = Instantiate(dialogPrefab).GetComponent<DialogController>();
				dialog.Setup(DataManager.LocaleString("store2"), DataManager.LocaleString("buyfail"), 0, parentInterface);
			}
		}
		else
		{
			Debug.Log("Purchase failed. Store not initialized.");
			purchaseState = -2;
			DialogController dialog = Instantiate(dialogPrefab).GetComponent<DialogController>();
			dialog.Setup(DataManager.LocaleString("store2"), DataManager.LocaleString("buyfailnotinit"), 0, parentInterface);
		}
	}
	
	public void RestorePurchases()
	{
		restoreState = 0;
		if(initialized)
		{
			// Restore is requested only on iPhone and macOS players; other platforms report
			// failure immediately.
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				extProvider.GetExtension<IAppleExtensions>().RestoreTransactions(
				(result) => { restoreState = result ? 1 : -1; });
			}
			else
			{
				restoreState = -1;
			}
		}
		else
		{
			Debug.Log("Restore purchase failed. Store not initialized.");
			restoreState = -2;
			DialogController dialog = Instantiate(dialogPrefab).GetComponent<DialogController>();
			dialog.Setup(DataManager.LocaleString("store2"), DataManager.LocaleString("restorefailnotinit"), 0, parentInterface);
		}
	}
	
	void Start ()
	{
		purchaseState = 0;
		restoreState = 0;
	}

	public void Initialize(InteractableInterface parent)
	{
		parentInterface = parent;

		// Once a store controller exists this is skipped, so later calls only replace the parent
		// interface.
		if(store == null)
		{
			InitializeStore();
		}
	}
	
	public void InitializeStore()
	{
		if(initialized)
		{
			return;
		}
		
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i=0; i<DataManager.numProducts; i++)
		{
		// Each product is registered under its store identifier: consumable when its type is
		// "consumable", non-consumable otherwise.
		builder.AddProduct(DataManager.productData[i].prodIdentifier, DataManager.productData[i].type == "consumable" ? ProductType.Consumable : ProductType.NonConsumable);
		}
		
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

		// The result of initialization arrives through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);

	}

	// Update is called once per frame
	void Update () {
	}
}
