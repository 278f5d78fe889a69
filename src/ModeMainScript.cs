/*
 * Drives the mode selection screen. Start fills the info panels with chart clear counts, opens the
 * gate left over from the previous scene, and enables input only after that gate is gone. Update
 * converts a tap to world space. In the bottom strip, slanted edges split the credits, store,
 * practice and flip buttons. Above that strip, a first tap on a mode block selects it and a second
 * tap opens the songs scene. Each leaving action clears interactable first, so its coroutine runs
 * without further taps. Scene changes close a gate, show the loading logo and then load the next
 * scene asynchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.Purchasing;

public class ModeMainScript : InteractableInterface
{
	public Text header;
    public ModeBlockController[] modes = new ModeBlockController[3];
    int selectedMode;
    public Text[] infos = new Text[3];

    public AudioSource bgm;
    public AudioClip creditSfx;
    public AudioClip decideSfx;
    public AudioClip selModeSfx;
    public AudioClip startSfx;
    public GameObject songsGatePrefab;
    public GameObject loadingLogo;
    GateController songsGate;
    public CreditsPanelController creditsPanelCtrl;
    public CreditsPanelScript creditsPanel;
	public GameObject gameGatePrefab;
    GameGateController gameGate;
    public GameObject titleGatePrefab;

    public Text creditText;

    public ButtonHighlightAnimation btnHighlight;
    public Sprite storeHighlight;
    public Sprite tutorHighlight;
    public Sprite backHighlight;
    public GameObject tutorialHintTag;
    public GameObject quitDialogPrefab;

	void Start()
	{

        modes[0].StopState(1);
        modes[1].StopState(1);
        modes[2].StopState(1);

        // -1 matches no block index, so the first tap on a block always selects it.
        selectedMode = -1;

        int total = 0;
        int cleared = 0;

        // Only unlocked songs count, and only their first chartsUnlocked charts. A chart is
        // cleared when its record's clear value is above zero. For example, two unlocked songs
        // with 3 and 2 charts, 4 of them cleared, show 4/5.
        for (int i = 0; i < DataManager.numSongs; i++) {
            if (!DataManager.songData[i].unlocked) {
                continue;
            }
            for (int j = 0; j < DataManager.songData[i].chartsUnlocked; j++) {
                total++;
                if (DataManager.songData[i].record[j].clear > 0) {
                    cleared++;
                }
            }
        }

        infos[0].text = DataManager.LocaleString("cleared") + "\n<size=30>" + cleared.ToString() + "/" + total.ToString() + "</size>";
        // Progress and skill level always show fixed zero values here.
        infos[1].text = DataManager.LocaleString("progress") + "\n<size=30>0/0</size>";
        infos[2].text = DataManager.LocaleString("skilllevel") + "\n<size=30>Lv. 0</size>";

        header.text = DataManager.LocaleString("selectmode");
        creditText.text = DataManager.LocaleString("credits");

        // The Session flag limits the tutorial hint to the first visit in a session; after that
        // the tag is hidden.
        if (!Session.tutorialHinted) {
            tutorialHintTag.GetComponentInChildren<HintTagController>().SetText(DataManager.LocaleString("tutorial2"));
            Session.tutorialHinted = true;
        } else {
            tutorialHintTag.SetActive(false);
        }

        // The incoming gate is found by its clone name and opened. Input stays off until
        // WaitUntilGateDisappeared sees it removed.
        GameObject.Find("Gate(Clone)").GetComponent<GateController>().StartState(2);
        interactable = false;

        StartCoroutine(WaitUntilGateDisappeared());
    }

    IEnumerator WaitUntilGateDisappeared()
    {
        // Polls once per frame until no object named Gate(Clone) remains.
        while (GameObject.Find("Gate(Clone)") != null) {
            yield return null;
        }
        interactable = true;
    }

    void Update()
    {
        if (interactable) {

            if (Input.GetKeyDown(KeyCode.Escape)) {
                StartCoroutine(PrepareQuit());
            } else if (CrossPlatformInput.TouchDown(0)) {
                Vector3 worldPoint = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);

                // The button strip lies between y -2.4 and -1.76. Each CompareLine edge runs from
                // its first x at the bottom to an x 0.32 greater at the top, so the buttons are
                // slanted. Its sign tells which side of the edge the tap lies on.
                if (worldPoint.y >= -2.4f && worldPoint.y <= -1.76f) {
                    if (CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 1.78f, -2.4f, 2.1f, -1.76f) >= 0 && worldPoint.x >= -4f) {

                        interactable = false;
                        StartCoroutine(StartCredits());
                        
                    } else if (CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 2.48f, -2.4f, 2.8f, -1.76f) >= 0 && CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 1.82f, -2.4f, 2.14f, -1.76f) <= 0) {
                        // Store
                        interactable = false;
                        btnHighlight.StartAnimation(storeHighlight, 0.25f);
                        StartCoroutine(LoadStoreScene());

                    } else if (CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 3.18f, -2.4f, 3.5f, -1.76f) >= 0 && CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 2.52f, -2.4f, 2.84f, -1.76f) <= 0) {
                        // Practice
                        interactable = false;

                        btnHighlight.StartAnimation(tutorHighlight, 0.25f);
                        StartCoroutine(LoadTutorialScene());
                        

                    } else if (CrossPlatformInput.CompareLine(worldPoint.x, worldPoint.y, 3.22f, -2.4f, 3.54f, -1.76f) <= 0 && worldPoint.x <= 4f) {

                        // The flip button leaves interactable set, so it can be pressed again at
                        // once.
                        GetComponent<AudioSource>().PlayOneShot(selModeSfx);
                        Session.FlipScreen();
                        btnHighlight.StartAnimation(backHighlight, 0.25f);
                    }

                } else {
                    // Taps on the blocks are ignored until all three block animations have
                    // finished.
                    if (!modes[0].animationEnded || !modes[1].animationEnded || !modes[2].animationEnded) {
                        return;
                    }
                    // Block i spans x from -2.8+2i to -1.2+2i. With a bound of 1, only block 0 is
                    // tested.
                    for (int i = 0; i < 1; i++) {
                        // Selecting starts state 1 on the tapped block and state 2 on the
                        // previously selected one. A selected block then accepts its confirming
                        // tap in a taller box, y -1.34 to 1.98.
                        if (CrossPlatformInput.Within2D(worldPoint.x, worldPoint.y, -2.8f + 2f * i, -0.44f, -1.2f + 2f * i, 1.08f) && selectedMode != i) {
                            for (int j = 0; j < 3; j++) {
                                if (i == j) {
                                    modes[j].StartState(1);
                                } else if (selectedMode == j) {
                                    modes[j].StartState(2);
                                }
                            }
                            selectedMode = i;
                            GetComponent<AudioSource>().PlayOneShot(selModeSfx);
                        } else if (CrossPlatformInput.Within2D(worldPoint.x, worldPoint.y, -2.8f + 2f * i, -1.34f, -1.2f + 2f * i, 1.98f) && selectedMode == i) {
                            interactable = false;
                            StartCoroutine(LoadSongsScene());
                        }
                    }
                }
            } 
        }
    }

    IEnumerator PrepareQuit()
    {
        GetComponent<AudioSource>().PlayOneShot(decideSfx);
        DialogController dialog = (Instantiate(quitDialogPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<DialogController>();

        dialog.Setup(DataManager.LocaleString("quit"), DataManager.LocaleString("quitornot"), 1, this);

        bool willQuit = false;
        // The dialog's return value is read after each frame while interactable is false. The last
        // value read before interactable turns true decides the outcome. If the dialog is gone,
        // the previous value is kept.
        while (!interactable) {
            yield return null;
            if (dialog != null) {
                willQuit = dialog.getReturnValue();
            }
        }

        if (willQuit) {
            interactable = false;

            TitleGateController title = Instantiate(titleGatePrefab).GetComponent<TitleGateController>();
            title.StartState(1);
            while (title.shut) {
                yield return null;
            }

            // Thirty extra frames pass after the title gate wait before the application quits.
            for (int i = 0; i < 30; i++) {
                yield return null;
            }
                
            Application.Quit();
        }

    }

    IEnumerator StartCredits()
    {
        GetComponent<AudioSource>().PlayOneShot(creditSfx);
        interactable = false;
        creditsPanelCtrl.StartState(1);

        // Once the credits panel reports run, input passes to that panel. This screen stays
        // non-interactable.
        while (!creditsPanelCtrl.run) {
            yield return null;
        }
        creditsPanel.interactable = true;
    }

    IEnumerator LoadSongsScene()
	{
        // Music stops before the gate closes. The loading logo appears, and the scene load starts
        // only after the gate is fully shut.
        bgm.Stop();
        GetComponent<AudioSource>().PlayOneShot(decideSfx);
        songsGate = (Instantiate(songsGatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
        songsGate.SetName(DataManager.LocaleString("freemode"));
        songsGate.StartState(1);

        while (!songsGate.shut) {
            yield return null;
        }

		Instantiate (loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
		SceneManager.LoadSceneAsync("Songs");
	}

    IEnumerator LoadStoreScene()
    {
        bgm.Stop();
        GetComponent<AudioSource>().PlayOneShot(decideSfx);
        // The store reuses the songs gate prefab with a different label.
        songsGate = (Instantiate(songsGatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
        songsGate.SetName(DataManager.LocaleString("store"));
        songsGate.StartState(1);

        while (!songsGate.shut) {
            yield return null;
        }

        Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
        SceneManager.LoadSceneAsync("Store");
    }

    IEnumerator LoadTutorialScene()
    {
        bgm.Stop();
        GetComponent<AudioSource>().PlayOneShot(startSfx);
        gameGate = (Instantiate(gameGatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GameGateController>();
        gameGate.SetSongName(DataManager.LocaleString("tutorial"), string.Empty);
        gameGate.StartState(1);

        while (!gameGate.shut) {
            yield return null;
        }

        Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);

        // The tutorial holds about two seconds after the logo appears. The counter drops by
        // deltaTime each frame, so at 60 fps that is roughly 121 frames.
        float counter = 2f;

        while (counter >= 0f) {
            counter -= Time.deltaTime;
            yield return null;
        }

        SceneManager.LoadSceneAsync("Tutorial");
    }
}
