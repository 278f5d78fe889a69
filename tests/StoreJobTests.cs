/*
 * Drives the store scene through the Play harness with scripted taps, drags and waits, then checks
 * on-screen texts, fields of StoreMainScript and PurchaseScript, DataManager records and
 * PlayerPrefs. StoreJobTests works only through taps: paging products, playing a preview, a
 * purchase with no approval, and an Android restore. PurchaseRuleTests calls PurchaseScript.Buy
 * directly, in the paid cases right after UnityPurchasing.ApproveNextPurchase, and checks what
 * each product grants and which purchaseState results.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Store, buy, restore.</summary>
public class StoreJobTests
{
	/// <summary>
	/// Returns the same Play so calls can chain; the tests that use it expect to land in the Store
	/// scene.
	/// </summary>
	static Play ToStore(Play p) { return p.ToMode().Run("tap 2.3 -2.1", "wait 2"); }

	[Fact]
	public void StoreShowsProductsPagesPreviewAndPointsThenGoesBack()
	{
		using (Play p = new Play())
		{
			// Relaunch stores a points value of 120, which the Points label then reports.
			p.Relaunch(("points", 120));
			ToStore(p);
			Assert.Equal("Store", p.Scene);
			Assert.Equal("HK$15.<size=16>00</size>", p.Text("Store/Products/Product 2/Price"));
			Assert.Equal("BUY", p.Text("Store/Products/Product 2/Purchase"));
			Assert.Equal("120 points on hand", p.Text("Store/Points"));
			// A press, drag and release moves productCursor to 1 once the half-second wait lets it
			// settle.
			p.Run("press 1 -1", "drag 1 0.3", "release", "wait 0.5");
			Assert.Equal(1, p.Find<StoreMainScript>().productCursor);
			Assert.Equal("Premiere", p.Text("Store/Products/Product 2/Name"));
			// Drags back the other way, then taps, which switches the page name to Song Pack.
			p.Run("press 1 0.3", "drag 1 -1", "release", "wait 0.5", "tap 0.9 -1.1", "wait 0.1");
			Assert.Equal("Song Pack", p.Text("Store/Page Name Box/Page Name"));
			p.Run("tap -1.67 -1.96");
			Assert.Equal("Market Bells", p.Text("Store/Page Name Box/Page Name"));
			Assert.Equal("1", p.Text("Store/Page"));
			StoreMainScript store = p.Find<StoreMainScript>();
			// The 1.5 second wait comes before the check that the preview is playing while bgm is
			// stopped.
			p.Run("tap -0.7 2.1", "wait 1.5");
			Assert.True(store.preview.isPlaying);
			Assert.False(store.bgm.isPlaying);
			// Going back to page 0 also stops the preview.
			p.Run("tap -1.53 -1.41");
			Assert.Equal("0", p.Text("Store/Page"));
			Assert.False(store.preview.isPlaying);
			p.Run("tap 3.7 -2.2").UntilScene("Mode");
		}
	}

	[Fact]
	public void BuyingAnswersUnpaidAndGrantsNothing()
	{
		using (Play p = new Play())
		{
			// The same spot is tapped twice, and ApproveNextPurchase is never called, so the
			// attempt ends in the failure dialog with nothing granted.
			ToStore(p).Run("tap 0.9 -1.1", "wait 0.1", "tap 0.9 -1.1", "wait 0.2");
			Assert.Equal("The purchase did not go through.", p.Text("Dialog(Clone)/Message"));
			Assert.False(DataManager.productData[1].purchased);
			Assert.Equal(0, PlayerPrefs.GetInt("shop1_unlocked"));
			// Dismissing the dialog leaves the button reading BUY.
			p.Run("tap 0 -0.8", "wait 0.1");
			Assert.Equal("BUY", p.Text("Store/Products/Product 2/Purchase"));
		}
	}

	[Fact]
	public void RestoreOnAndroidReportsItsResult()
	{
		// The Android platform is needed here to reach the restore path.
		using (Play p = new Play(RuntimePlatform.Android))
		{
			ToStore(p).Run("tap 3.7 -1.4", "wait 0.2");
			Assert.Equal("Nothing was restored.", p.Text("Dialog(Clone)/Message"));
		}
	}
}

public class PurchaseRuleTests
{
	static PurchaseScript Store(Play p)
	{
		p.ToMode().Run("tap 2.3 -2.1", "wait 2");
		return p.Find<PurchaseScript>();
	}

	[Fact]
	public void PaidSongsProductUnlocksItsSongAndIsOwned()
	{
		using (Play p = new Play())
		{
			PurchaseScript purchase = Store(p);
			UnityPurchasing.ApproveNextPurchase();
			purchase.Buy(DataManager.productData[1]);
			// A granted purchase leaves purchaseState at 1.
			Assert.Equal(1, purchase.purchaseState);
			Assert.True(DataManager.songData[DataManager.FindSongFromID("shop1")].unlocked);
			Assert.Equal(1, PlayerPrefs.GetInt("shop1_unlocked"));
			Assert.Equal(1, PlayerPrefs.GetInt("songpack_purchased"));
			// purchased is only checked after a restart, so the flag is rebuilt when the data
			// loads.
			p.Start();
			p.Run("wait 0.1");
			Assert.True(DataManager.productData[1].purchased);
		}
	}

	[Fact]
	public void PaidPointsProductAddsPointsAndStaysPurchasable()
	{
		using (Play p = new Play())
		{
			PurchaseScript purchase = Store(p);
			UnityPurchasing.ApproveNextPurchase();
			purchase.Buy(DataManager.productData[0]);
			Assert.Equal(1000, Session.songPoints);
			Assert.False(DataManager.productData[0].purchased);
			// The second Buy has no approval, so it ends at -1 and the stored points stay at 1000.
			purchase.Buy(DataManager.productData[0]);
			Assert.Equal(-1, purchase.purchaseState);
			Assert.Equal(1000, PlayerPrefs.GetInt("points"));
		}
	}

	[Fact]
	public void PaidPremiereProductSetsPremiere()
	{
		using (Play p = new Play())
		{
			PurchaseScript purchase = Store(p);
			UnityPurchasing.ApproveNextPurchase();
			purchase.Buy(DataManager.productData[2]);
			Assert.True(DataManager.isPremiere);
			Assert.Equal(1, PlayerPrefs.GetInt("premiere"));
		}
	}

	[Fact]
	public void UnknownProductAndUninitialisedStoreFail()
	{
		using (Play p = new Play())
		{
			PurchaseScript purchase = Store(p);
			// An identifier that matches no product ends at -2, and the dialog appears a frame
			// later.
			purchase.Buy(new DataManager.ProductRecord { prodIdentifier = "no.such.product" });
			Assert.Equal(-2, purchase.purchaseState);
			p.Run("wait 0.1");
			Assert.Equal("The purchase did not go through.", p.Text("Dialog(Clone)/Message"));
			p.Run("tap 0 -0.8", "wait 0.1");
			// A component created by hand is never initialised; parentInterface is non-public, so
			// reflection sets it.
			PurchaseScript fresh = new GameObject("fresh").AddComponent<PurchaseScript>();
			fresh.dialogPrefab = Scenes.Dialog;
			typeof(PurchaseScript).GetField("parentInterface", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fresh, p.Find<StoreMainScript>());
			fresh.Buy(DataManager.productData[0]);
			Assert.Equal(-2, fresh.purchaseState);
			p.Run("wait 0.1");
			Assert.Equal("The store is not ready. Please try again later.", p.Text("Dialog(Clone)/Message"));
		}
	}

	[Fact]
	public void PurchaseWhoseGrantWasLostIsOfferedAgain()
	{
		using (Play p = new Play())
		{
			// Purchase flags alone leave products unowned, while the granted effects,
			// shop1_unlocked and premiere, mark them purchased.
			p.Relaunch(("songpack_purchased", 1), ("premiere_purchased", 1));
			p.Run("wait 0.1");
			Assert.False(DataManager.productData[1].purchased);
			Assert.False(DataManager.productData[2].purchased);
			p.Relaunch(("shop1_unlocked", 1), ("premiere", 1));
			p.Run("wait 0.1");
			Assert.True(DataManager.productData[1].purchased);
			Assert.True(DataManager.productData[2].purchased);
		}
	}
}
