/*
 * Builds the store scene in code. A product list gets four slots, each with name, price and
 * purchase texts, a picture and a plate. Then the store's main script is created, the list is
 * moved under it and linked to it both ways, and the script receives its sounds, music and preview
 * sources, jacket image, highlights, toolbars and page texts, plus a purchase script that shares
 * the store's dialog prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
	/// <summary>
	/// The Store scene: products at (1.2, 1.1) and (0.9, -1.1) (a tap selects, a second tap buys);
	/// next page (-1.67, -1.96), previous page (-1.53, -1.41), song preview (-0.7, 2.1); back
	/// (3.7, -2.2) and, on Android, restore (3.7, -1.4).
	/// </summary>
	public static void Store()
	{
		Camera();
		// The product slots start before the store's script, whose Start highlights the selected one.
		UnselectedController2 list = Script<UnselectedController2>("Products", null, 0.8f, 0);
		UnselectedProductDisplay[] slots = new UnselectedProductDisplay[4];
		for (int i = 0; i < 4; i++)
		{
			// Slot i sits at height 3.3 - 2.2i inside the list, which gives 3.3, 1.1, -1.1 and
			// -3.3 for i = 0 to 3.
			UnselectedProductDisplay d = Script<UnselectedProductDisplay>("Product " + i, list.gameObject, 0.4f, 3.3f - 2.2f * i);
			d.productNameText = Text("Name", d.gameObject, 0, 0.3f, 20);
			d.priceText = Text("Price", d.gameObject, 0, -0.1f, 20);
			d.purchaseText = Text("Purchase", d.gameObject, 0, -0.5f, 16);
			d.bg = Sprite("Picture", d.gameObject);
			d.plate = Sprite("Plate", d.gameObject);
			d.plateKind = Blanks("product " + i + " plate", 2);
			slots[i] = d;
		}
		StoreMainScript store = Script<StoreMainScript>("Store");
		GameObject go = store.gameObject;
		// The list was made with no parent and is put under the store only now that the store
		// exists.
		list.transform.SetParent(store.transform);
		store.prodDisplay = slots;
		Audio(go);
		store.gatePrefab = Gate;
		store.loadingTextures = Script<PendingTextures>("Loader", go);
		list.mainControl = store;
		ListClips(list.gameObject);
		store.unselectedPrefab = list;
		store.bgm = Audio(Obj("Store BGM"), Clip("store bgm", 60f), true, true);
		store.bgm.volume = 0.6f;
		store.preview = Audio(Obj("Preview"));
		store.jacket = Obj("Jacket", go, -2.6f, 0.5f).AddComponent<Image>();
		store.dialogPrefab = Dialog;
		store.decideSfx = Clip("decide", 0.3f);
		store.backSfx = Clip("back", 0.3f);
		store.selectSfx = Clip("select", 0.3f);
		store.pageSfx = Clip("page", 0.3f);
		store.loadingLogo = LoadingLogo;
		// Placed at (3.7, -1.8), midway between the back button (-2.2) and the restore button
		// (-1.4) named above.
		store.btnHighlight = Sprite("Button Highlight", null, 3.7f, -1.8f).gameObject.AddComponent<ButtonHighlightAnimation>();
		store.backHighlight = Blank("back highlight");
		store.restoreHighlight = Blank("restore highlight");
		store.originalToolbar = Blank("toolbar");
		store.iOSToolbar = Blank("toolbar with restore");
		store.toolbar = Sprite("Toolbar", go, 3.7f, 0);
		GameObject nameBox = Obj("Page Name Box", go, -2.6f, 2.1f);
		store.pageName = Text("Page Name", nameBox, 0, 0, 24);
		// The marquee moves the page name text, which is the same Text held in pageName.
		ProductMarquee marquee = nameBox.AddComponent<ProductMarquee>();
		marquee.text = store.pageName;
		marquee.speed = 60f;
		marquee.haltTime = 1f;
		store.pageDesc = Text("Page Text", go, -2.6f, -1f, 16);
		store.pageNo = Text("Page", go, -1.6f, -1.7f, 16);
		store.spText = Text("Points", go, 2f, -2.2f, 18);
		store.store = Script<PurchaseScript>("Purchase", go);
		store.store.dialogPrefab = Dialog;
		store.store.buySfx = Clip("buy", 0.5f);
	}
}
