/*
 * Runs the song-select screen: a twelve-slot strip of song tiles, a detail panel for the selected
 * song and chart, a looping audio preview, and touch buttons leading to filter/sort, statistics,
 * settings, the Mode scene or the Game scene. Slot i shows the available song at index i +
 * Session.songsPageCursor - 3, so slots 3-8 are the six tappable tiles and slots 0-2 and 9-11 are
 * buffer rows above and below. Initialize places the page cursor, preloads jackets and fills both
 * panels. Vertical drags move the page cursor in steps of three, and LoadPics shifts the cached
 * jackets by one row to match. Selection, chart and filter choices persist through Session and
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SongsInterfaceScript : InteractableInterface
{
    public UnselectedController unselectedPrefab;
    /// <summary>
    /// Tile slots. Slot i shows the song at i + songsPageCursor - 3, so the array spans a hidden
    /// row, the two tappable rows and another hidden row.
    /// </summary>
    public UnselectedSongDisplay[] songDisplay = new UnselectedSongDisplay[12];
    /// <summary>
    /// Jacket sprites cached per slot, in the same order as songDisplay. LoadPics shifts them a row
    /// at a time when the page moves.
    /// </summary>
    private Sprite[] loadedTextures = new Sprite[12];
    /// <summary>
    /// Three loaders, one per column, that fetch the jackets for the row entering the buffer during
    /// a page move.
    /// </summary>
    public PendingTextures[] loadingTextures = new PendingTextures[3];

    public AudioClip selectSfx;
    public AudioClip pageSfx;
    public AudioClip startSfx;
    public AudioClip functionSfx;

    public SongsMainScript parentScript;
    public SettingsPanelController settingsPanelCtrl;
    public SettingsPanelScript settingsPanel;
    public GameObject gameGatePrefab;
    private GameGateController gameGate;
    public GameObject songsGatePrefab;
    public GameObject loadingLogo;
    private GateController songsGate;
    /// <summary>
    /// Set once a drag has paged the list, so the release of that same touch does not also select a
    /// tile.
    /// </summary>
    private bool changedCursor;

    public AudioSource preview;

    public Text score;
    public Text accuracy;
    public Text songName;
    public Text artist;
    public Text level;
    public Text diff;
    public Text bpm;
    public SpriteRenderer jacket;
    public SpriteRenderer diffBg;
    public Sprite[] diffPlates = new Sprite[5];

    public SpriteRenderer cl;
    public SpriteRenderer hc;
    public SpriteRenderer fc;
    public SpriteRenderer fla;
    /// <summary>
    /// Both are overwritten in Start: alpha0 is transparent white and hides badges, alpha1 is
    /// opaque white and shows them.
    /// </summary>
    public Color alpha0;
    public Color alpha1;

    public Text settingLabel;

    /// <summary>
    /// World position where the current touch began. Drags measure from it, and taps are hit-tested
    /// against it rather than against the release point.
    /// </summary>
    private Vector3 touchDownPos;

    public ButtonHighlightAnimation btnHighlight;
    public Sprite statsHighlight;
    public Sprite filterHighlight;
    public Sprite backHighlight;

    public SpriteRenderer playBtn;
    public Sprite play2;

    /// <summary>
    /// The last bpm preferred height seen by Update; resetting it to 0 forces a re-layout on the
    /// next frame.
    /// </summary>
    private float rPrefH = 0;

    /// <summary>
    /// Refreshes every slot. Slots whose song index falls outside the available list are hidden;
    /// the rest get name, chart, level, cached jacket and a rank state.
    /// </summary>
    public void UpdateUnselectedList()
    {
        for(int i = 0; i < 12; i++)
        {
            if(i + Session.songsPageCursor - 3 >= 0 && i + Session.songsPageCursor - 3 < DataManager.numAvailSongs)
            {
                songDisplay[i].gameObject.SetActive(true);

                // Trigger toggles a tile's highlight, so it is called only when the tile's state
                // disagrees with whether its song is the selected one.
                if((Session.selected == i + Session.songsPageCursor - 3) != songDisplay[i].selected)
                {
                    songDisplay[i].Trigger();
                }

                DataManager.SongData temp = DataManager.ShowDataAt(i + Session.songsPageCursor - 3);
                // Rank state comes from the best score on the shown chart (chartCursor clamped to
                // the song's last unlocked chart). It is 0 when unplayed, 1 below 600000, and
                // rises to 10 at 2150000 or more; for example, 2050000 gives 8.
                int state = 0;
                if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].playCount > 0)
                {
                    if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 2150000)
                        state = 10;
                    else
                        if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 2100000)
                            state = 9;
                        else
                            if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 2000000)
                                state = 8;
                            else
                                if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 1900000)
                                    state = 7;
                                else
                                    if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 1700000)
                                        state = 6;
                                    else
                                        if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 1500000)
                                            state = 5;
                                        else
                                            if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 1300000)
                                                state = 4;
                                            else
                                                if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 1000000)
                                                    state = 3;
                                                else
                                                    if(temp.record[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)].score >= 600000)
                                                        state = 2;
                                                    else
                                                        state = 1;
                }

                songDisplay[i].SetSongData(temp.songName,
                                           Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor),
                                           temp.level[Mathf.Min (temp.chartsUnlocked - 1, Session.chartCursor)], 
                                           loadedTextures[i],
                                           state);
            }
            else
            {
                songDisplay[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the preview: stops playback, loads the selected song's preview clip asynchronously,
    /// loops it and frees assets nothing references. Input is re-enabled only after no object named
    /// Gate(Clone) remains.
    /// </summary>
    IEnumerator LoadSong()
    {
        if(preview.isPlaying)
            preview.Stop();
        ResourceRequest request = Resources.LoadAsync ("Song Data/" + DataManager.ShowDataAt(Session.selected).songID + "/preview", typeof(AudioClip));
        while(request.isDone == false)
			yield return null;
        preview.clip = request.asset as AudioClip;
        preview.loop = true;
        // This runs after the new clip is assigned, so the previous clip is no longer held by the
        // source and can be released.
        Resources.UnloadUnusedAssets ();
        preview.Play();
        while(GameObject.Find("Gate(Clone)") != null)
            yield return null;
        interactable = true;
    }

    /// <summary>
    /// Fills the detail panel for Session.selected, with chartCursor clamped to the song's last
    /// unlocked chart; a cursor left on a harder chart therefore shows this song's highest one.
    /// With loadSong set, it also blocks input and swaps the preview.
    /// </summary>
    public void UpdateSelectedSong(bool loadSong = false)
    {
        if(loadSong)
        {
            interactable = false;
            StartCoroutine(LoadSong());
        }

        DataManager.SongData temp = DataManager.ShowDataAt(Session.selected);
        songName.text = temp.songName;
        artist.text = temp.artist;
        // The difficulty is shown as the first three characters of its name.
        diff.text = DataManager.diffNames[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].Substring(0, 3);
        diffBg.sprite = diffPlates[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)];
        level.text = temp.level[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].ToString();
        DataManager.SetScoreText(score, temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].score);
        DataManager.SetAccuracyText(accuracy, temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].accuracy);

        jacket.sprite = Resources.Load<Sprite>("Song Data/" + DataManager.ShowDataAt(Session.selected).songID + "/jacket_sq");

        // All badges are hidden first and then lit from the record: clear above 0 lights cl, clear
        // 2 also lights hc; fullCombo above 0 lights fc, fullCombo 2 also lights fla.
        cl.color = alpha0;
        hc.color = alpha0;
        fc.color = alpha0;
        fla.color = alpha0;

        if(temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].clear > 0)
            cl.color = alpha1;
        if(temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].clear == 2)
            hc.color = alpha1;
        if(temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].fullCombo > 0)
            fc.color = alpha1;
        if(temp.record[Mathf.Min (Session.chartCursor, temp.chartsUnlocked - 1)].fullCombo == 2)
            fla.color = alpha1;
            
        // Shows a single tempo when both bpm bounds match, otherwise a range such as 120-180,
        // rounded to whole numbers.
        if(temp.bpm[0] == temp.bpm[1])
            bpm.text = temp.bpm[0].ToString("0");
        else
            bpm.text = temp.bpm[0].ToString("0") + "-" + temp.bpm[1].ToString("0");
    }

    /// <summary>
    /// Rebuilds the screen from Session: finds the stored song in the available list, places the
    /// page, preloads jackets for all twelve slots, then fills the list and detail panel and starts
    /// the preview.
    /// </summary>
    public void Initialize()
    {
        Session.selected = DataManager.FindAvailFromID(Session.songIDCursor);
        // When the found index is 0, the stored id is rewritten to the first available song's id
        // and saved.
        if(Session.selected == 0)
        {
            Session.songIDCursor = DataManager.ShowDataAt(0).songID;
            PlayerPrefs.SetString("songid", Session.songIDCursor);
            PlayerPrefs.Save();
        }

        // The page start is the selected index rounded down to a multiple of 3; for example, 7
        // gives 6.
        Session.songsPageCursor = Session.selected / 3 * 3;
        // Near the end of the list the page is pulled back so the last rows stay filled: with 10
        // songs and index 9, 9 >= 7, so the cursor becomes (10 - 4) / 3 * 3 = 6. With one song the
        // formula gives -3, hence the clamp to 0.
        if(Session.songsPageCursor >= DataManager.numAvailSongs - 3)
        {
            Session.songsPageCursor = (DataManager.numAvailSongs - 4) / 3 * 3;
            if(Session.songsPageCursor < 0)
                Session.songsPageCursor = 0;
        }

        preview.clip = null;
        // This point lies far outside every hit region, so a release with no recorded touch-down
        // selects nothing.
        touchDownPos = new Vector3(-2000, -2000);
        // Forces Update to reposition the bpm label on the next frame.
        rPrefH = 0;

        for(int i = 0; i < 12; i++)
        {
            if(i + Session.songsPageCursor - 3 >= 0 && i + Session.songsPageCursor - 3 < DataManager.numAvailSongs)
            {
                loadedTextures[i] = Resources.Load<Sprite>("Song Data/" + DataManager.ShowDataAt(i + Session.songsPageCursor - 3).songID + "/jacket_para");
            }
            else
            {
                loadedTextures[i] = null;
            }
        }
        
        UpdateUnselectedList();
        UpdateSelectedSong(true);
    }

    void Start()
    {
        settingLabel.text = DataManager.LocaleString("settings");
        alpha0 = new Color(1, 1, 1, 0);
        alpha1 = Color.white;

        // When FilterAndSort returns 0 for the saved filter, it is rerun with filter 0, and that
        // choice is then stored in Session and PlayerPrefs.
        if(DataManager.FilterAndSort(Session.filter, Session.sort, Session.reverseOrder, true) == 0)
        {
            DataManager.FilterAndSort(0, Session.sort, Session.reverseOrder, true);
            Session.filter = 0;
            PlayerPrefs.SetInt("filter", 0);
            PlayerPrefs.Save();
        }
        
        Initialize();
    }

    void Update()
    {
        // The bpm label moves with its text height h: x = 29.1 + 0.15 * (118 - h), y = -25.6 +
        // 0.302 * (118 - h). At h = 100 that is about (31.8, -20.16). The work is done only when h
        // changes.
        if(rPrefH != bpm.preferredHeight)
        {
            rPrefH = bpm.preferredHeight;
            bpm.rectTransform.localPosition = new Vector3(29.1f + 0.150f * (118 - rPrefH), -25.6f + 0.3020f * (118 - rPrefH));
        }

        if(interactable)
        {
            // Escape acts like the back button: it blocks input and loads the Mode scene.
            if(Input.GetKeyDown (KeyCode.Escape))
            {
                interactable = false;
                preview.Stop();
                btnHighlight.StartAnimation(backHighlight, 0.25f);
                StartCoroutine(LoadModeScene());
            }
            else
                if(CrossPlatformInput.TouchDown(0))
                {
                    Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
                    
                    // Kept for the drag and tap checks in later frames.
                    touchDownPos = touchWorldPos;
                    changedCursor = false;
    
                    // The right-hand button strip between x 3.36 and 4 is split into bands by
                    // slanted lines. Back sits lowest (bounded by y -2.4), then filter/sort and
                    // statistics, with settings at the top (bounded by y 2.4).
                    if(touchWorldPos.x >= 3.36f && touchWorldPos.x <= 4f)
                    {
                        if(CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -1.62f, 4f, -1.94f) <= 0 &&
                           touchWorldPos.y >= -2.4f)
                        {
                            interactable = false;
                            preview.Stop();
                            btnHighlight.StartAnimation(backHighlight, 0.25f);
                            StartCoroutine(LoadModeScene());
                        }
                        else if(CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -0.92f, 4f, -1.24f) <= 0 &&
                                CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -1.58f, 4f, -1.90f) >= 0)
                        {
                            preview.Stop();
                            btnHighlight.StartAnimation(filterHighlight, 0.25f);
                            StartCoroutine(TransitToFilterSort());
                        }
                        else if(CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -0.22f, 4f, -0.54f) <= 0 &&
                                CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -0.88f, 4f, -1.20f) >= 0)
                        {
                            preview.Stop();
                            btnHighlight.StartAnimation(statsHighlight, 0.25f);
                            StartCoroutine(TransitToStats());
                        }
                        else if(CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.36f, -0.18f, 4f, -0.50f) >= 0 &&
                                touchWorldPos.y <= 2.4f)
                        {
                            StartCoroutine(StartSettings());	
                        }
                    }
                    else
                        if(touchWorldPos.x < -2)
                        {
                            interactable = false;
                            StartCoroutine(LoadGameScene());
                        }
                }
                else
                    if(CrossPlatformInput.TouchHeld(0))
                    {
                        Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
                        
                        // Only drags that began over the tile area page the list.
                        if(touchDownPos.x >= -1.76f && touchDownPos.x <= 3.36f)
                        {
                            // Each 1.2 world units of upward drag advances one row of three, and
                            // touchDownPos.y moves to the finger so a long drag can page
                            // repeatedly. Forward paging stops once cursor + 6 reaches the song
                            // count, meaning no row lies beyond the six tappable tiles.
                            // changedCursor is set even then, so the release still selects
                            // nothing.
                            if((touchWorldPos - touchDownPos).y >= 1.2f)
                            {
                                changedCursor = true;
                                touchDownPos.y = touchWorldPos.y;
                                
                                if(Session.songsPageCursor + 6 < DataManager.numAvailSongs)
                                {
                                    GetComponent<AudioSource>().PlayOneShot(pageSfx);
                                    
                                    Session.songsPageCursor += 3;
                                    // LoadPics reads the already-updated cursor to work out which
                                    // row is entering.
                                    StartCoroutine(LoadPics(1));
                                    unselectedPrefab.StartState(2);
                                }
                            }
                            else if((touchWorldPos - touchDownPos).y <= -1.2f)
                            {
                                changedCursor = true;
                                touchDownPos.y = touchWorldPos.y;
                                
                                if(Session.songsPageCursor - 3 >= 0)
                                {
                                    GetComponent<AudioSource>().PlayOneShot(pageSfx);
                                    
                                    Session.songsPageCursor -= 3;
                                    StartCoroutine(LoadPics(-1));
                                    unselectedPrefab.StartState(1);
                                }
                            }
                        }
                    }
            // On release, the tap is matched to one of the six tappable tiles by where it began.
            // Column c spans x from -1.44 + 1.6c to -0.16 + 1.6c (column 2 spans 1.76 to 3.04),
            // and each lower row's slanted bounds sit 2.2 lower.
            if(CrossPlatformInput.TouchUp(0))
            {
                for(int i = 0; i < 6; i++)
                {
                    // Tiles past the end of the list are skipped.
                    if(i + Session.songsPageCursor >= 0 && i + Session.songsPageCursor < DataManager.numAvailSongs)
                    {
                        if(!changedCursor && 
                           touchDownPos.x >= -1.44f + 1.6f * (i % 3) && touchDownPos.x <= -0.16f + 1.6f * (i % 3) &&
                           CrossPlatformInput.CompareLine(touchDownPos.x, touchDownPos.y, -1.44f + 1.6f * (i % 3), 1.90f - 2.2f * (i / 3), -0.16f + 1.6f * (i % 3), 1.26f - 2.2f * (i / 3)) <= 0 &&
                           CrossPlatformInput.CompareLine(touchDownPos.x, touchDownPos.y, -1.44f + 1.6f * (i % 3), 0.70f - 2.2f * (i / 3), -0.16f + 1.6f * (i % 3), 0.06f - 2.2f * (i / 3)) >= 0)
                        {
                            GetComponent<AudioSource>().PlayOneShot(selectSfx);
                            
                            // Tapping the already-selected song cycles its chart through the
                            // unlocked ones, wrapping to 0, and saves the choice.
                            if(Session.selected == i + Session.songsPageCursor)
                            {
                                Session.chartCursor++;
                                if(Session.chartCursor >= DataManager.ShowDataAt(Session.selected).chartsUnlocked)
                                    Session.chartCursor = 0;
                                UpdateSelectedSong();
                                UpdateUnselectedList();
                                PlayerPrefs.SetInt("chart", Session.chartCursor);
                                PlayerPrefs.Save();
                            }
                            else
                            {
                                // Clears any lit tile before lighting the new one. Tile i is slot
                                // i + 3 because slots 0-2 are the hidden row above.
                                for(int j = 0; j < 12; j++)
                                {
                                    if((songDisplay[j].selected == true))
                                    {
                                        songDisplay[j].Trigger();
                                    }
                                }

                                Session.selected = i + Session.songsPageCursor;
                                Session.songIDCursor = DataManager.ShowDataAt(Session.selected).songID;
                                songDisplay[i + 3].Trigger();
                                PlayerPrefs.SetString("songid", Session.songIDCursor);
                                PlayerPrefs.Save();
                                UpdateSelectedSong(true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after songsPageCursor has moved one row in direction dir (1 forward, -1 back). It
    /// requests jackets for the row entering the buffer, waits for all three loaders, shifts the
    /// cached sprites by three slots, waits for unselectedPrefab.run, then stores the new row and
    /// applies the non-null sprites. Input stays blocked throughout.
    /// </summary>
    IEnumerator LoadPics(int dir)
    {
        interactable = false;
        for(int i = 0; i < 3; i++)
        {
            // Moving back, the hidden top slots 0-2 now hold songs cursor-3 to cursor-1; moving
            // forward, the hidden bottom slots 9-11 hold cursor+6 to cursor+8.
            if(dir == -1 && i + Session.songsPageCursor - 3 >= 0 && i + Session.songsPageCursor - 3 < DataManager.numAvailSongs)
            {
                loadingTextures[i].LoadTexture("Song Data/" + DataManager.ShowDataAt(i + Session.songsPageCursor - 3).songID + "/jacket_para");
            }
            else if(dir == 1 && i + Session.songsPageCursor + 6 >= 0 && i + Session.songsPageCursor + 6 < DataManager.numAvailSongs)
            {
                loadingTextures[i].LoadTexture("Song Data/" + DataManager.ShowDataAt(i + Session.songsPageCursor + 6).songID + "/jacket_para");
            }
        }
        yield return null;
        while(!(loadingTextures[0].isDone && loadingTextures[1].isDone && loadingTextures[2].isDone))
            yield return null;
        
        if(dir == -1)
        {
            // The copy runs from the far end inward, so each row is copied before it is
            // overwritten: slots 6-8 move to 9-11 before 3-5 move to 6-8.
            for(int i = 0; i < 3; i++)
            {
                loadedTextures[9 + i] = loadedTextures[6 + i];
                loadedTextures[6 + i] = loadedTextures[3 + i];
                loadedTextures[3 + i] = loadedTextures[i];
            }
        }
        else
        {
            // Forward paging mirrors this order, starting at slots 0-2 so each row moves up before
            // it is replaced.
            for(int i = 0; i < 3; i++)
            {
                loadedTextures[0 + i] = loadedTextures[3 + i];
                loadedTextures[3 + i] = loadedTextures[6 + i];
                loadedTextures[6 + i] = loadedTextures[9 + i];
            }
        }
        // The new row is written only after unselectedPrefab.run turns true.
        while(!unselectedPrefab.run)
        {
            yield return null;
        }
        if(dir == -1)
        {
            for(int i = 0; i < 3; i++)
            {
                loadedTextures[i] = loadingTextures[i].texture;
                if(loadedTextures[i] != null)
                    songDisplay[i].bg.sprite = loadedTextures[i];
            }
        }
        else
        {
            for(int i = 0; i < 3; i++)
            {
                loadedTextures[9 + i] = loadingTextures[i].texture;
                if(loadedTextures[9 + i] != null)
                    songDisplay[9 + i].bg.sprite = loadedTextures[9 + i];
            }
        }
        interactable = true;
    }

    /// <summary>
    /// Plays the function sound and starts the inherited TransitTo toward the filter/sort screen.
    /// That screen's Initialize runs only once transitState reaches 2.
    /// </summary>
    IEnumerator TransitToFilterSort()
    {
        GetComponent<AudioSource>().PlayOneShot(functionSfx);

        StartCoroutine(TransitTo(parentScript.filterSortInterface, DataManager.LocaleString("filtersort")));
        
        while(transitState != 2)
        {
            yield return null;
        }

        parentScript.filterSortInterface.Initialize();
    }

    /// <summary>
    /// Follows the same sequence as TransitToFilterSort, but for the statistics screen.
    /// </summary>
    IEnumerator TransitToStats()
    {
        GetComponent<AudioSource>().PlayOneShot(functionSfx);

        StartCoroutine(TransitTo(parentScript.statisticsInterface, DataManager.LocaleString("statistics")));
        
        while(transitState != 2)
        {
            yield return null;
        }

        parentScript.statisticsInterface.Initialize();
    }

    /// <summary>
    /// Blocks this screen's input, opens the settings panel, and hands input to the panel once
    /// settingsPanelCtrl.run is true. This coroutine does not set interactable back.
    /// </summary>
    IEnumerator StartSettings()
    {
        interactable = false;
        GetComponent<AudioSource>().PlayOneShot(pageSfx);

        settingsPanelCtrl.StartState(1);

        while(!settingsPanelCtrl.run)
            yield return null;

        settingsPanel.interactable = true;
    }

    /// <summary>
    /// Spawns a gate titled with the mode-select string, waits until it reports shut, shows the
    /// loading logo, then starts loading the Mode scene.
    /// </summary>
    IEnumerator LoadModeScene()
    {
        preview.Stop();
        GetComponent<AudioSource>().PlayOneShot(functionSfx);
        songsGate = Instantiate(songsGatePrefab, Vector3.zero, Quaternion.identity).GetComponent<GateController>();
        songsGate.SetName(DataManager.LocaleString("modeselect"));
        songsGate.StartState(1);
        while(!songsGate.shut)
            yield return null;
        Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
        SceneManager.LoadSceneAsync ("Mode");
    }

    /// <summary>
    /// Works like LoadModeScene, but uses the game gate showing the selected song's name and
    /// artist. It also waits just over two seconds (the counter runs from 2 until it drops below 0)
    /// before loading the Game scene.
    /// </summary>
    IEnumerator LoadGameScene()
    {
        preview.Stop();
        playBtn.sprite = play2;
        GetComponent<AudioSource>().PlayOneShot(startSfx);
        gameGate = Instantiate(gameGatePrefab, Vector3.zero, Quaternion.identity).GetComponent<GameGateController>();
        gameGate.SetSongName(DataManager.ShowDataAt(Session.selected).songName, DataManager.ShowDataAt(Session.selected).artist);
        gameGate.StartState(1);
        while(!gameGate.shut)
            yield return null;
        Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
        float counter = 2;
        while(counter >= 0)
        {
            counter -= Time.deltaTime;
            yield return null;
        }
        SceneManager.LoadSceneAsync ("Game");
    }

    /// <summary>
    /// Re-enables input once no object named Gate(Clone) is left.
    /// </summary>
    IEnumerator WaitUntilGateDisappeared()
    {
        while(GameObject.Find("Gate(Clone)") != null)
            yield return null;
        interactable = true;
    }
}
