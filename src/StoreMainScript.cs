/*
 * The store screen scrolls a list of products, shows the pages of the selected product, and runs
 * purchases, restores and song previews. Start fills the list, opens the entry gate and keeps
 * input off until the gate object is gone. After that, Update reads touches against fixed
 * world-space regions and starts coroutines. Each coroutine clears the inherited interactable flag
 * while it works, and it is set again later (by LoadPreview, LoadPics, WaitUntilGateDisappeared,
 * or whatever the result dialog does with this script). The four display slots and the
 * loadedTextures cache are kept in step with productCursor, so any cursor move must go through
 * LoadPics.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoreMainScript : InteractableInterface
{
    public PendingTextures loadingTextures;

    public UnselectedController2 unselectedPrefab;
    public AudioSource bgm, preview;
    /// <summary>
    /// Index of the product in the first tappable row; slot i of prodDisplay shows product i +
    /// productCursor - 1.
    /// </summary>
    public int productCursor;
    /// <summary>
    /// Index into DataManager.productData of the product whose pages are shown.
    /// </summary>
    public int selected;
    public int page;
    /// <summary>
    /// Set when a held touch moves far enough to count as a swipe, so the release of that touch is
    /// not read as a tap on a row.
    /// </summary>
    public bool changedCursor;
    /// <summary>
    /// Slot 0 holds the product above the first tappable row, slots 1 and 2 are the two tappable
    /// rows, and slot 3 holds the product below them.
    /// </summary>
    public UnselectedProductDisplay[] prodDisplay = new UnselectedProductDisplay[4];
    /// <summary>
    /// Thumbnail cache kept at the same slot positions as prodDisplay; LoadPics shifts it when the
    /// cursor moves.
    /// </summary>
    private Sprite[] loadedTextures = new Sprite[4];
    public Image jacket;
    public GameObject dialogPrefab;
    public AudioClip decideSfx, backSfx, selectSfx, pageSfx;
    public GameObject loadingLogo;
    private GateController modeGate;
    public ButtonHighlightAnimation btnHighlight;
    public Sprite backHighlight, restoreHighlight;
    public Sprite originalToolbar, iOSToolbar;
    public SpriteRenderer toolbar;
    public Text pageName, pageDesc, pageNo, spText;
    /// <summary>
    /// Position in world units of the last touch press, used for swipe distance and for tap
    /// hit-tests at release.
    /// </summary>
    private Vector3 touchDownPos;

    //Purchasing
    public PurchaseScript store;

    private void UpdateSongPoints()
    {
        spText.text = DataManager.LocaleString("onhand").Replace("{sp}",
            Session.songPoints.ToString());
    }

    private IEnumerator LoadPreview(string songID)
    {
        ResourceRequest ao = Resources.LoadAsync<AudioClip>("Song Data/" + songID + "/preview");
        while (!ao.isDone)
            yield return null;
        preview.clip = ao.asset as AudioClip;
        preview.loop = true;
        // Runs after the clip swap, so the clip that was replaced is no longer referenced and can
        // be freed.
        Resources.UnloadUnusedAssets();
        preview.Play();
        // Turns input back on that BGMFadeOutAndLoad turned off.
        interactable = true;
    }

    /// <summary>
    /// Shows the name, description, number and square jacket of one page of the selected product;
    /// sel_page must be a valid index into that product's pages.
    /// </summary>
    public void UpdateSelectedProduct(int sel_page)
    {
        if (preview.isPlaying)
            preview.Stop();
        page = sel_page;
        DataManager.ProductRecord p = DataManager.productData[selected];
        pageName.text = p.pages[sel_page].pageName;
        pageDesc.text = p.pages[sel_page].pageDesc;
        pageNo.text = sel_page.ToString();
        jacket.sprite = Resources.Load<Sprite>("Products/" + p.prodID + "/" + sel_page.ToString() + "_sq");
    }

    /// <summary>
    /// Refreshes the four slots from productCursor and selected, and hides any slot whose index is
    /// outside the product list.
    /// </summary>
    public void UpdateUnselectedList()
    {
        for (int i = 0; i < 4; i++)
        {
            // Example: with productCursor 0, slot 0 maps to -1 and is hidden, and slots 1 to 3
            // show products 0 to 2.
            if (i + productCursor - 1 >= 0 && i + productCursor - 1 < DataManager.numProducts)
            {
                prodDisplay[i].gameObject.SetActive(true);
                // Trigger toggles the highlight, so it is only called when the slot's highlight
                // differs from whether it holds the selected product.
                if ((selected == (i + productCursor - 1)) != prodDisplay[i].selected)
                    prodDisplay[i].Trigger();
                DataManager.ProductRecord p = DataManager.productData[i + productCursor - 1];
                prodDisplay[i].SetProductData(p.prodName, p.price, p.purchased, loadedTextures[i]);
            }
            else prodDisplay[i].gameObject.SetActive(false);
        }
    }

    public void Initialize()
    {
        selected = 0;
        productCursor = 0;
        preview.clip = null;
        // Far outside every hit region, so a release with no press before it matches no row.
        touchDownPos = new Vector3(-2000, -2000);

        // Thumbnails are loaded before UpdateUnselectedList, which hands loadedTextures to the
        // slots.
        for (int i = 0; i < 4; i++)
        {
            if (i + productCursor - 1 >= 0 && i + productCursor - 1 < DataManager.numProducts)
                loadedTextures[i] = Resources.Load<Sprite>("Products/" + DataManager.productData[i
                        + productCursor - 1].prodID + "/0_94");
            else loadedTextures[i] = null;
        }

        UpdateUnselectedList();
        UpdateSelectedProduct(0);

        // Mobile players get the iOSToolbar sprite, matching the restore button, which only reacts
        // on those platforms.
        toolbar.sprite = Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android ? iOSToolbar : originalToolbar;
    }

    // Use this for initialization
    void Start()
    {
        UpdateSongPoints();
        Initialize();  // has to come before the gate udpate
        GameObject.Find("Gate(Clone)").GetComponent<GateController>().StartState(2);
        // Input stays off until WaitUntilGateDisappeared sees the entry gate gone.
        interactable = false;
        StartCoroutine(InitStore());
        StartCoroutine(WaitUntilGateDisappeared());
    }

    //Purchasing
    private IEnumerator InitStore()
    {
        store.Initialize(this);
        yield return null;
    }
	
	// Update is called once per frame
	void Update () {
		// Only handled while no coroutine has input turned off.
		if(interactable)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                interactable = false;
                preview.Stop();
                bgm.Stop();
                btnHighlight.StartAnimation(backHighlight, 0.25f);
                StartCoroutine(LoadModeScene());
            }

            else if (CrossPlatformInput.TouchDown(0))
            {
                Vector3 touchpos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
                touchDownPos = touchpos;
                changedCursor = false;

                // This x band holds the back and restore buttons; each is bounded by slanted lines
                // tested with CompareLine.
                if (touchpos.x >= 3.36f && touchpos.x <= 4f)
                {
                    // On back button
                    if (CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, 3.36f, -1.62f,
                        4f, -1.94f) <= 0 && touchpos.y >= -2.4f)
                    {
                        interactable = false;
                        preview.Stop();
                        bgm.Stop();
                        btnHighlight.StartAnimation(backHighlight, 0.25f);
                        StartCoroutine(LoadModeScene());
                    }
                    // on restore
                    else if (CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, 3.36f, -.92f,
                        4f, -1.24f) <= 0 && CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, 3.36f, -1.58f,
                        4f, -1.9f) >= 0 && (Application.platform == RuntimePlatform.IPhonePlayer ||
                        Application.platform == RuntimePlatform.Android))
                    {
                        // Restore shows a dialog only when restoring fails.
                        btnHighlight.StartAnimation(restoreHighlight, 0.25f);
                        StartCoroutine(Restore());
                    }
                }

                // on the next pack button
                else if (CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.83f, -1.8f,
                    -1.73f, -2.18f) >= 0 && CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.83f, -1.8f,
                    -1.45f, -1.91f) <= 0 && CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.73f, -2.18f,
                    -1.45f, -1.91f) >= 0)
                {
                    // Products with one page do not react to the page arrows.
                    if (DataManager.productData[selected].pages.Length > 1)
                    {
                        base.GetComponent<AudioSource>().PlayOneShot(selectSfx);
                        preview.Stop();
                        if (!bgm.isPlaying)
                            bgm.UnPause();
                        // Wraps forward, e.g. with 3 pages, page 2 goes to 0.
                        UpdateSelectedProduct((page + 1) % DataManager.productData[selected].pages.Length);
                    }
                }
                // on the prev pack button
                else if (CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.75f, -1.47f,
                    -1.36f, -1.57f) >= 0 && CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.75f, -1.47f,
                    -1.47f, -1.19f) <= 0 && CrossPlatformInput.CompareLine(touchpos.x, touchpos.y, -1.36f, -1.57f,
                    -1.47f, -1.19f) <= 0)
                {
                    if (DataManager.productData[selected].pages.Length > 1)
                    {
                        base.GetComponent<AudioSource>().PlayOneShot(selectSfx);
                        preview.Stop();
                        if (!bgm.isPlaying)
                            bgm.UnPause();
                        // Adding the length before the modulo keeps the result non-negative, e.g.
                        // with 3 pages, page 0 goes to (0 + 3 - 1) % 3 = 2.
                        UpdateSelectedProduct((page + DataManager.productData[selected].pages.Length - 1)
                            % DataManager.productData[selected].pages.Length);
                    }
                }
                // on the preview button
                else if (DataManager.productData[selected].pages.Length > 1 && page > 0 &&
                    (touchpos - new Vector3(-.7f, 2.1f, touchpos.z)).magnitude <= .2f)
                {
                    // The preview circle has radius 0.2 around (-0.7, 2.1) and needs page > 0; the
                    // z of touchpos is reused so only x and y count.
                    preview.Stop();
                    StartCoroutine(BGMFadeOutAndLoad(DataManager.productData[selected].pages[page].pageBindID));
                }
            }

            // touch moved
            else if (CrossPlatformInput.TouchHeld(0))
            {
                Vector3 touchpos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
                // Swipes count only when the press started inside the list's x range, and a move
                // needs 1.2 world units of vertical travel.
                if (touchDownPos.x >= -1.76f && touchDownPos.x <= 3.36f)
                {
                    // swipe up, move the cursor down
                    if ((touchpos - touchDownPos).y >= 1.2f)
                    {
                        // Set even when the cursor is at an end and cannot move, so the release is
                        // still not taken as a tap.
                        changedCursor = true;
                        // Moving down is allowed only while product productCursor + 2 exists, so
                        // both tappable rows stay filled after the move.
                        if (productCursor + 2 < DataManager.numProducts)
                        {
                            base.GetComponent<AudioSource>().PlayOneShot(pageSfx);
                            productCursor++;
                            StartCoroutine(LoadPics(1));
                            unselectedPrefab.StartState(2);
                        }
                    }
                    // swipe down, move the cursor up
                    else if ((touchpos - touchDownPos).y <= -1.2f)
                    {
                        changedCursor = true;
                        if (productCursor - 1 >= 0)
                        {
                            base.GetComponent<AudioSource>().PlayOneShot(pageSfx);
                            productCursor--;
                            StartCoroutine(LoadPics(-1));
                            unselectedPrefab.StartState(1);
                        }
                    }
                }
            }

            // touch up
            if (CrossPlatformInput.TouchUp(0))
            {
                // Tests the two tappable rows at the press position: row i spans y from 0.3 - 2.2i
                // to 1.9 - 2.2i between two slanted edges, shifted 0.275 left per row; row 1 spans
                // y from -1.9 to -0.3.
                for (int i = 0; i < 2; i++)
                {
                    if (i + productCursor >= 0 && i + productCursor < DataManager.numProducts && !changedCursor
                        && touchDownPos.y >= 0.3f - 2.2f * i && touchDownPos.y <= 1.9f - 2.2f * i &&
                        CrossPlatformInput.CompareLine(touchDownPos.x, touchDownPos.y, -0.52f - 0.275f * i, 0.3f - 2.2f * i,
                        -0.12f - 0.275f * i, 1.9f - 2.2f * i) <= 0 && CrossPlatformInput.CompareLine(touchDownPos.x,
                        touchDownPos.y, 2.68f - 0.275f * i, 0.3f - 2.2f * i, 3.08f - 0.275f * i, 1.9f - 2.2f * i) >= 0)
                    {
                        base.GetComponent<AudioSource>().PlayOneShot(selectSfx);

                        // A second tap on the selected row buys it, if it is not purchased yet.
                        if (selected == i + productCursor)
                        {
                            if (!DataManager.productData[i + productCursor].purchased)
                                StartCoroutine(Buy(DataManager.productData[i + productCursor]));
                        }
                        else
                        {
                            for (int j = 0; j < 4; j++)
                                if (prodDisplay[j].selected)
                                    prodDisplay[j].Trigger();

                            selected = i + productCursor;
                            // Row i is shown in slot i + 1, because slot 0 holds the product above
                            // the first row.
                            prodDisplay[i + 1].Trigger();
                            UpdateSelectedProduct(0);
                            preview.Stop();
                            if (!bgm.isPlaying)
                                bgm.UnPause();
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Called after productCursor has already moved by dir; it loads the one thumbnail that enters
    /// slot 0 (dir -1) or slot 3 (dir 1) and shifts the other three.
    /// </summary>
    private IEnumerator LoadPics(int dir)
    {
        interactable = false;
        if (dir == -1 && productCursor - 1 >= 0 && productCursor - 1 < DataManager.numProducts)
        {
            loadingTextures.LoadTexture("Products/" + DataManager.productData[productCursor - 1].prodID + "/0_94");
        }
        else if (dir == 1 && productCursor + 2 >= 0 && productCursor + 2 < DataManager.numProducts)
        {
            loadingTextures.LoadTexture("Products/" + DataManager.productData[productCursor + 2].prodID + "/0_94");
        }
        
        // Waits at least one frame before polling the loader.
        yield return null;
        
        while (!loadingTextures.isDone)
            yield return null;
        
        if (dir == -1)
        {
            loadedTextures[3] = loadedTextures[2];
            loadedTextures[2] = loadedTextures[1];
            loadedTextures[1] = loadedTextures[0];
        }
        else
        {
            loadedTextures[0] = loadedTextures[1];
            loadedTextures[1] = loadedTextures[2];
            loadedTextures[2] = loadedTextures[3];
        }

        // The new thumbnail is placed only once the list's move animation reports run.
        while (!unselectedPrefab.run)
            yield return null;
        
        if (dir == -1)
        {
            loadedTextures[0] = loadingTextures.texture;
            if (loadedTextures[0] != null)
                prodDisplay[0].bg.sprite = loadedTextures[0];
        }
        else
        {
            loadedTextures[3] = loadingTextures.texture;
            if (loadedTextures[3] != null)
                prodDisplay[3].bg.sprite = loadedTextures[3];
        }
        
        interactable = true;
    }

    /// <summary>
    /// The preview load starts at once, and LoadPreview turns input back on when playback begins.
    /// </summary>
    private IEnumerator BGMFadeOutAndLoad(string songID)
    {
        interactable = false;
        StartCoroutine(LoadPreview(songID));
        yield return null;
        // Lowers the volume by one unit per second and stops before it goes below zero; from 0.6
        // this takes about 0.6 s.
        while (bgm.volume - Time.deltaTime > 0)
        {
            bgm.volume -= Time.deltaTime;
            yield return null;
        }
        // Paused, not stopped, so the page and row handlers can UnPause it, and the volume is
        // reset to 0.6 for when it resumes.
        bgm.Pause();
        bgm.volume = 0.6f;
    }

    /// <summary>
    /// Starts a purchase, shows a success or failure dialog, then waits for input to come back
    /// before refreshing song points and the list.
    /// </summary>
    private IEnumerator Buy(DataManager.ProductRecord record)
    {
        interactable = false;
        yield return null;
        store.Buy(record);
        // purchaseState 0 means still pending; 1 means success, and any other value shows the
        // failure dialog.
        while (store.purchaseState == 0)
            yield return null;
        if (store.purchaseState == 1)
        {
            DialogController dialog = Instantiate(dialogPrefab).
                GetComponent<DialogController>() as DialogController;
            dialog.Setup(DataManager.LocaleString("store2"),
                DataManager.LocaleString("buysuccess"), 0, this);
        }
        else
        {
            DialogController dialog = Instantiate(dialogPrefab).
                GetComponent<DialogController>() as DialogController;
            dialog.Setup(DataManager.LocaleString("store2"),
                DataManager.LocaleString("buyfail"), 0, this);
        }
        // The dialog is given this script; the list is refreshed only once interactable is true
        // again.
        while (!interactable)
            yield return null;

        UpdateSongPoints();
        UpdateUnselectedList();
    }

    /// <summary>
    /// Same flow as Buy, but a dialog appears only when restoreState is -1.
    /// </summary>
    private IEnumerator Restore()
    {
        interactable = false;
        yield return null;
        store.RestorePurchases();
        while (store.restoreState == 0)
            yield return null;
        if (store.restoreState == -1)
        {
            DialogController dialog = Instantiate(dialogPrefab).
                GetComponent<DialogController>() as DialogController;
            dialog.Setup(DataManager.LocaleString("store2"),
                DataManager.LocaleString("restorefail"), 0, this);
        }
        while (!interactable)
            yield return null;

        UpdateSongPoints();
        UpdateUnselectedList();
    }

    /// <summary>
    /// Closes a new gate over the screen and loads the Mode scene only after the gate reports shut.
    /// </summary>
    private IEnumerator LoadModeScene()
    {
        base.GetComponent<AudioSource>().PlayOneShot(backSfx);
        modeGate = (Instantiate(gatePrefab, Vector3.zero,
            Quaternion.identity) as GameObject).GetComponent<GateController>();
        modeGate.SetName(DataManager.LocaleString("modeselect"));
        modeGate.StartState(1);
        while (!modeGate.shut)
            yield return null;
        Instantiate(loadingLogo, new Vector3(3.6f, -2f), Quaternion.identity);
        SceneManager.LoadSceneAsync("Mode");
    }

    /// <summary>
    /// Looks up the entry gate by the name a spawned clone gets, each frame, until it is gone.
    /// </summary>
    private IEnumerator WaitUntilGateDisappeared()
    {
        while (GameObject.Find("Gate(Clone)") != null)
            yield return null;
        interactable = true;
    }
}
