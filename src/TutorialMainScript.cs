/*
 * Runs a scripted tutorial play session on a fixed chart. Start parses the chart resource into
 * Note and Transition arrays, sizes each object pool by simulating how many objects of that kind
 * are alive at once, and starts the GameLoop coroutine. Update keeps a millisecond clock synced to
 * the audio track, fires hints, moves the knobs between two layouts, spawns notes at headCursor
 * and resolves notes between tailCursor and headCursor, either automatically (gameMode 2) or from
 * touch input. GameLoop plays short segments, pauses for message panels, then restores Session
 * settings and loads the Songs scene. The shared gameStatus gates Update: 1 runs the logic, 2
 * idles it, 3 marks that the track stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TutorialMainScript : MonoBehaviour
{
    /// <summary>
    /// One chart note plus its runtime state. status goes -1 (not spawned) to 0 (spawned, waiting
    /// for a hit) to 1 (hold in progress) to 2 (finished). For holds, headJudge keeps the head
    /// judgement, which caps the judgement given when the hold ends.
    /// </summary>
    public class Note{
        public int startTime, knob, angle, type, holdTime, holdLength, headJudge, status;
        public bool simul;
        public GameObject hintSector, prefab;

        /// <summary>
        /// s is the start time in ms, k the knob index 0 to 2, a the angle in degrees and l the
        /// hold length in ms, where 0 means a plain tap note.
        /// </summary>
        public Note(int s=0, int k=0, int a=0, int t=0, int l=0){
            startTime=s;
            knob=k;
            angle=a;
            type=t; //0=ClickS, 1=ClickC, 2=DragS
            holdTime=0;
            holdLength=l;
            headJudge=0;
            status=-1;
            simul=false;
            hintSector=null;
            prefab=null;
        }
    }

    /// <summary>
    /// A knob layout change lasting length ms from startTime. Update treats even-indexed
    /// transitions as moving from the normal layout to the gravitas layout and odd-indexed ones as
    /// moving back.
    /// </summary>
    public class Transition{ public int startTime, length;
        public Transition(int s, int l){ startTime=s; length=l; }
    }

    /// <summary>
    /// Session values saved in Start and written back near the end of GameLoop, because Start
    /// overwrites them for the tutorial.
    /// </summary>
    private int originalCenterSpeed;
    private int originalSideSpeed;
    private int originalGameMode;

    public ScoreController scoreboard;
    public Text songName;
    public SpriteRenderer mask_black, mask_white;
    public AudioSource track;
    public AudioSource bgmTrack;
    public AudioClip sfx;
    public SpriteRenderer topLeft, bottomRight;

    /// <summary>
    /// Three knobs indexed 0 to 2. Index 1 is the middle knob, whose alpha is 0 in the normal
    /// layout and 1 in the gravitas layout.
    /// </summary>
    public KnobController[] knob = new KnobController[3];
    public CenterHintController[] centerHints = new CenterHintController[3];
    public GameObject gatePrefab;
    public GameObject loadingLogo;

    GateController gate;

    public GameObject tutorialPanel;
    public GameObject tutorialPrefab;
    public List<string> tutorialMsg;
    public BackgroundVibrationControl bgControl;
    /// <summary>
    /// Beat stages for background vibration: stage i pulses at its bpm from its start time until
    /// the next stage starts. The last entry only marks where vibration ends.
    /// </summary>
    private DataManager.bgVibrationData[] vibrateData;
    private int oldVibrateStage, oldVibrateCount;

    public GameObject hintSector;
    public GameObject s_click;
    public GameObject c_click;
    public GameObject drag;
    public GameObject s_hold;
    public GameObject c_hold;
    public GameObject d_hold;
    public GameObject s_judgeEffect;
    public GameObject c_judgeEffect;
    /// <summary>
    /// Judge effect frames indexed [judge variant 0..3, frame]. There are 12 frames for side
    /// effects and 7 for center ones, filled from Resources in Start. They are static, so other
    /// classes can read them without a reference to this object.
    /// </summary>
    public static Sprite[,] s_judgeSprite = new Sprite[4,12];
    public static Sprite[,] c_judgeSprite = new Sprite[4,7];
    public Sprite[] s_clickSprite = new Sprite[3];
    public Sprite[] dragSprite = new Sprite[3];
    public Sprite[] c_baseSprite = new Sprite[3];
    public Sprite s_simulSprite, c_simulSprite, d_simulSprite;
    /// <summary>
    /// Current world positions of the knobs. Update rewrites them every running frame, and
    /// judgeable and SetKnobRotationByFinger measure touches against them, so hit areas follow the
    /// knobs during transitions.
    /// </summary>
    public static Vector3[] knobPos = new Vector3[3];
    /// <summary>
    /// The normal layout puts the outer knobs 1.7 units from the center. The gravitas layout below
    /// pushes them out to about 3.3 units.
    /// </summary>
    private Vector3[] knobPosNormal = {new Vector3(-1.7f, -0.1f), Vector3.zero, new Vector3(1.7f, 0.1f)};
    private Vector3[] knobPosGravitas = {new Vector3(-3.0f, -1.4f), Vector3.zero, new Vector3(3.0f, 1.4f)};

    private Note[] notes;
    private int totalNotes, totalAchts;
    /// <summary>
    /// Per knob, the sorted times at which its center hint animation starts, and a cursor to the
    /// next unconsumed time.
    /// </summary>
    public int[] centerHintCursor = new int[3];
    public List<int>[] centerHintTimings = new List<int>[3];
    public static int trackTime; //in milliseconds and syncing with the BGM
    private int returnedTime; //raw timeSamples value returned by the track BGMSource
    private float floatTime; //Method miliseconds -> samples is actually way more reliable than getting the offset from timeSamples

    public static int gameStatus;
    /// <summary>
    /// For each of the 16 touch slots, the index of the hold note that touch is holding, or -1 for
    /// none.
    /// </summary>
    private int[] holdingNote = new int[16]; //index of holding note for each touch
    /// <summary>
    /// Layout state: 0 normal, 1 moving to gravitas, 2 gravitas, 3 moving back. Only 0 and 2 are
    /// compared, so a steady layout is sent to the knobs once rather than every frame.
    /// </summary>
    private int graState;
    
    /// <summary>
    /// Each pool size is the peak number of objects of that kind alive at once, found by the
    /// simulation in Start. Each pool array is created with exactly that size.
    /// </summary>
    private int hintSectorPoolSize;
    private GameObject[] hintSectorPool;
    private int s_clickPoolSize;
    private GameObject[] s_clickPool;
    private int c_clickPoolSize;
    private GameObject[] c_clickPool;
    private int dragPoolSize;
    private GameObject[] dragPool;
    private int s_holdPoolSize;
    private GameObject[] s_holdPool;
    private int c_holdPoolSize;
    private GameObject[] c_holdPool;
    private int d_holdPoolSize;
    private GameObject[] d_holdPool;
    private int s_judgeEffectPoolSize;
    private GameObject[] s_judgeEffectPool;
    private int c_judgeEffectPoolSize;
    private GameObject[] c_judgeEffectPool;

    /// <summary>
    /// Graviton hints all start together, 500 ms before each transition. graHintCursor points at
    /// the next timing in graHintTimings that has not yet fired.
    /// </summary>
    public GraHintController[] graHints = new GraHintController[2];
    public List<int> graHintTimings;
    public int graHintCursor;

    /// <summary>
    /// headCursor is the last spawned note and tailCursor the first unfinished one. Update only
    /// scans notes between them.
    /// </summary>
    public static int headCursor, tailCursor; //index of note heads
    private int totalTransits;
    private Transition[] transits;

    /// <summary>
    /// Returns the first inactive object in the pool after activating it, or null when every object
    /// is active or the pool is empty, so every caller null-checks. The for loop increments p once
    /// more after the match, so p-- steps back onto it. For example, with pool[1] inactive, p stops
    /// at 2 and p-- gives 1. When nothing is found, p-- lands on the last index, but foundEmpty
    /// stays false and null is returned.
    /// </summary>
    public GameObject AcquireFromPool(GameObject[] pool){
        bool foundEmpty = false;
        int p = 0;
        for(p=0; p<pool.Length && !foundEmpty; p++){
            if(!pool[p].activeInHierarchy) foundEmpty=true;
        }
        p--;
        if(foundEmpty){
            pool[p].SetActive(true);
            return pool[p];
        }else{
            print("Fail - Object Pool is Full");
            return null;
        }
    }

    /// <summary>
    /// Sets up the session: it overrides Session settings, parses the chart, computes pool sizes
    /// and score totals, loads sprites, builds the pools, resets the clocks and cursors, and starts
    /// GameLoop. It must finish before Update's running logic matters, which is why gameStatus
    /// starts at 0.
    /// </summary>
    void Start(){
        // gameMode 2 makes Update hit every due note automatically and disables touch judging.
        // GameLoop switches to mode 0 for the final free segment.
        originalCenterSpeed = Session.centerSpeed; Session.centerSpeed=150; //150
        originalSideSpeed = Session.sideSpeed; Session.sideSpeed=100; //100
        originalGameMode = Session.gameMode; Session.gameMode=2;

        tutorialMsg = new List<string>();

        // Each list holds the end times of objects that are still alive in the pool-size
        // simulation below. Its largest count becomes the matching pool size.
        var toS_clickPool = new List<int>();
        var toHintSectorPool = new List<int>();
        var toDragPool = new List<int>();
        var toD_holdPool = new List<int>();
        var toS_holdPool = new List<int>();
        var toS_judgeEffectPool = new List<int>();
        var toC_holdPool = new List<int>();
        var toC_judgeEffectPool = new List<int>();
        var toC_clickPool = new List<int>();
        
        hintSectorPoolSize=0; s_clickPoolSize=0; c_clickPoolSize=0; dragPoolSize=0;
        s_holdPoolSize=0; c_holdPoolSize=0; d_holdPoolSize=0;
        s_judgeEffectPoolSize=0; c_judgeEffectPoolSize=0;
        
        // -1 marks a touch slot that holds no note.
        for(int n=0; n<16; n++) holdingNote[n]=-1;

        songName.text = DataManager.LocaleString("tutorial");
            // Brightness 100 is neutral. Lower values fade in the black mask, so 70 gives alpha
            // 0.3. Higher values fade in the white mask, so 130 gives white alpha 0.3.
            if(Session.brightness <= 100){
                mask_black.color = new Color(1f, 1f, 1f, (100-Session.brightness)/100f);
                mask_white.color = Color.clear;
            }else{
                mask_black.color = Color.clear;
                mask_white.color = new Color(1f, 1f, 1f, (Session.brightness-100)/100f);
            }

        track.Stop();
        bgmTrack.Stop();

        // Lines are split on CRLF only and blank lines are dropped, so the chart must use CRLF
        // line endings for the section offsets below to be right.
        TextAsset chartFile = Resources.Load<TextAsset>("Tutorial/chart");
        var chartLine = chartFile.text.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);

        int transitPos=0, notePos=0, endPos=0;
        // Records the line index of each section header by prefix. If a header appears more than
        // once, the last one wins.
        for(int lineToParse=0; lineToParse<chartLine.Length; lineToParse++){
            if(chartLine[lineToParse].Length >= "[TRANSITIONS]".Length && chartLine[lineToParse].Substring(0,"[TRANSITIONS]".Length) == "[TRANSITIONS]") transitPos = lineToParse;
            else if(chartLine[lineToParse].Length >= "[NOTES]".Length && chartLine[lineToParse].Substring(0,"[NOTES]".Length) == "[NOTES]") notePos = lineToParse;
            else if(chartLine[lineToParse].Length >= "[END]".Length && chartLine[lineToParse].Substring(0,"[END]".Length) == "[END]") endPos = lineToParse;
        }
        totalTransits = notePos-transitPos-1;
        totalNotes = endPos-notePos-1;

        transits = new Transition[totalTransits];
        notes = new Note[totalNotes];

        graHintTimings = new List<int>();

        for(int t=0; t<totalTransits; t++){
            // Each transition line is a start time and a length, separated by a tab. Its graviton
            // hint is scheduled 500 ms earlier.
            string[] lineSep = chartLine[transitPos+1+t].Split('\t');
            transits[t] = new Transition(System.Int32.Parse(lineSep[0]), System.Int32.Parse(lineSep[1]));
            graHintTimings.Add(System.Int32.Parse(lineSep[0])-500);
        }

        for(int c=0; c<3; c++) centerHintTimings[c] = new List<int>();
        int simulStart = -1, prevStart = -1;
        int[] lastNoteOnKnob = {-1,-1,-1};
        // Note line columns are start time, knob, type code, angle and, for holds, the hold
        // length. The first letter of the type code picks S, C or D (an unknown letter stays 0).
        // The code must have at least three characters, because its third character being H makes
        // the note a hold.
        for(int n=0; n<totalNotes; n++){
            string[] lineSep = chartLine[notePos+1+n].Split('\t');
            string type = lineSep[2].Substring(0,1);
            int typeInt = 0;
            switch(type){
                case "S": typeInt=0; break;
                case "C": typeInt=1; break;
                case "D": typeInt=2; break;
            }
            notes[n] = new Note(System.Int32.Parse(lineSep[0]), System.Int32.Parse(lineSep[1]), System.Int32.Parse(lineSep[3]), typeInt, lineSep[2].Substring(2,1)=="H"?System.Int32.Parse(lineSep[4]):0);

            // Notes that share a start time are flagged as simultaneous. This needs the chart
            // sorted by time so that equal starts sit next to each other. A run is closed when the
            // start time changes. For example, with starts 100, 100, 200, reaching the third note
            // gives n - simulStart = 2, so notes 0 and 1 get simul.
            if(System.Int32.Parse(lineSep[0]) != prevStart){
                if(n-simulStart > 1 && simulStart!=-1){
                    for(int t=simulStart; t<n; t++) notes[t].simul=true;
                }
                prevStart = System.Int32.Parse(lineSep[0]);
                simulStart = n;
            }

            // A center note gets a hint 1000 ms before it only if it is the first center note on
            // its knob, or if the previous one was at least 1500 ms earlier. For example, center
            // notes on knob 0 at 5000 and 6000 give a single hint at 4000.
            if(typeInt==1){
                if(System.Int32.Parse(lineSep[0])-lastNoteOnKnob[System.Int32.Parse(lineSep[1])] >= 1500 || lastNoteOnKnob[System.Int32.Parse(lineSep[1])]==-1){
                    centerHintTimings[System.Int32.Parse(lineSep[1])].Add(System.Int32.Parse(lineSep[0])-1000);
                }
                lastNoteOnKnob[System.Int32.Parse(lineSep[1])] = System.Int32.Parse(lineSep[0]);
            }
        }
        // Closes the last run after the loop. The condition holds only when the final run has two
        // or more notes. With 5 notes and simulStart 3, notes 3 and 4 are flagged; with simulStart
        // 4 the lone last note is left alone.
        if(simulStart<totalNotes-1){
            for(int t=simulStart; t<totalNotes; t++) notes[t].simul=true;
        }

        graHintCursor = 0;

        for(int c=0; c<3; c++){
            // Guarantees ascending order for the cursor scan in Update, which consumes timings
            // from the front.
            centerHintTimings[c].Sort();
            centerHintCursor[c]=0;
        }

        // Maximum points handed to Session.GameInit: 100 for a side or drag tap, 200 for a side or
        // drag hold, 200 for a center tap and 400 for a center hold.
        totalAchts=0;
        int poolIndex;

        // Simulates object lifetimes in chart order. For each note it drops stored end times that
        // come before its start - 1200, adds this note's end time, and keeps the peak count. For
        // example, side clicks at 0, 500 and 2000 store 600, then 1100, then drop 600 (below 800)
        // and add 2600, so the peak is 2. The 1200 ms window is wider than the 1000 ms spawn lead
        // in Update, so the estimate can only err toward more objects.
        for(int n=0; n<totalNotes; n++){
            if(notes[n].type==0){
                if(notes[n].holdLength==0){
                    totalAchts += 100;
                    poolIndex=0;
                    while(poolIndex < toS_clickPool.Count){
                        if(toS_clickPool[poolIndex]<notes[n].startTime-1200){
                            toS_clickPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    toS_clickPool.Add(notes[n].startTime + 600);
                    if(s_clickPoolSize < toS_clickPool.Count) s_clickPoolSize = toS_clickPool.Count;
                }else{
                    totalAchts += 200;
                    poolIndex=0;
                    while(poolIndex < toS_holdPool.Count){
                        if(toS_holdPool[poolIndex]<notes[n].startTime-1200){
                            toS_holdPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    // A hold object counts as alive for at least 400 ms of hold plus 200 ms after
                    // it, so a 100 ms hold at 1000 ends at 1600.
                    toS_holdPool.Add(notes[n].startTime+(notes[n].holdLength<400 ? 400 : notes[n].holdLength) + 200);
                    if(s_holdPoolSize < toS_holdPool.Count) s_holdPoolSize = toS_holdPool.Count;
                }
            }else if(notes[n].type==1){
                if(notes[n].holdLength==0){
                    totalAchts += 200;
                    poolIndex=0;
                    while(poolIndex < toC_clickPool.Count){
                        if(toC_clickPool[poolIndex]<notes[n].startTime-1200){
                            toC_clickPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    toC_clickPool.Add(notes[n].startTime + 600);
                    if(c_clickPoolSize < toC_clickPool.Count) c_clickPoolSize = toC_clickPool.Count;
                }else{
                    totalAchts += 400;
                    poolIndex=0;
                    while(poolIndex < toC_holdPool.Count){
                        if(toC_holdPool[poolIndex]<notes[n].startTime-1200){
                            toC_holdPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    toC_holdPool.Add(notes[n].startTime+(notes[n].holdLength<400 ? 400 : notes[n].holdLength) + 200);
                    if(c_holdPoolSize < toC_holdPool.Count) c_holdPoolSize = toC_holdPool.Count;
                }
            }else if(notes[n].type==2){
                if(notes[n].holdLength==0){
                    totalAchts += 100;
                    poolIndex=0;
                    while(poolIndex < toDragPool.Count){
                        if(toDragPool[poolIndex]<notes[n].startTime-1200){
                            toDragPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    toDragPool.Add(notes[n].startTime + 600);
                    if(dragPoolSize < toDragPool.Count) dragPoolSize = toDragPool.Count;
                }else{
                    totalAchts += 200;
                    poolIndex = 0;
                    while(poolIndex < toD_holdPool.Count){
                        if(toD_holdPool[poolIndex]<notes[n].startTime-1200){
                            toD_holdPool.RemoveAt(poolIndex);
                        }else{
                            poolIndex++;
                        }
                    }
                    toD_holdPool.Add(notes[n].startTime + (notes[n].holdLength<400 ? 400 : notes[n].holdLength) + 200);
                    if(d_holdPoolSize < toD_holdPool.Count) d_holdPoolSize = toD_holdPool.Count;
                }
            }

            //Hint sector
            poolIndex=0;
            // Only side and drag notes use hint sectors. They appear 500 ms before the note in
            // Update, and this simulation keeps them for 700 ms before the next note.
            if(notes[n].type!=1){
                while(poolIndex < toHintSectorPool.Count){
                    if(toHintSectorPool[poolIndex]<notes[n].startTime-700){
                        toHintSectorPool.RemoveAt(poolIndex);
                    }else{
                        poolIndex++;
                    }
                }
                toHintSectorPool.Add(notes[n].startTime+600);
                if(hintSectorPoolSize < toHintSectorPool.Count) hintSectorPoolSize = toHintSectorPool.Count;
            }

            //Judge effect
            poolIndex=0;
            // Center judge effects count as alive until 600 ms after the note ends, side and drag
            // effects until 800 ms after. Both kinds use a 600 ms lookback.
            if(notes[n].type == 1){
                while(poolIndex < toC_judgeEffectPool.Count){
                    if(toC_judgeEffectPool[poolIndex]<notes[n].startTime-600){
                        toC_judgeEffectPool.RemoveAt(poolIndex);
                    }else{
                        poolIndex++;
                    }
                }
                toC_judgeEffectPool.Add(notes[n].startTime+notes[n].holdLength+600);
                if(c_judgeEffectPoolSize < toC_judgeEffectPool.Count) c_judgeEffectPoolSize = toC_judgeEffectPool.Count;
            }else{
                while(poolIndex < toS_judgeEffectPool.Count){
                    if(toS_judgeEffectPool[poolIndex]<notes[n].startTime-600){
                        toS_judgeEffectPool.RemoveAt(poolIndex);
                    }else{
                        poolIndex++;
                    }
                }
                toS_judgeEffectPool.Add(notes[n].startTime+notes[n].holdLength+800);
                if(s_judgeEffectPoolSize < toS_judgeEffectPool.Count) s_judgeEffectPoolSize = toS_judgeEffectPool.Count;
            }
        }


        //Load judge effect sprites
        for(int j=0; j<4; j++){
            // Resource folders and frames are numbered from 1, so j = 0, a = 0 loads variant 1,
            // frame 1.
            for(int a=0; a<12; a++){
                s_judgeSprite[j,a] = Resources.Load<Sprite>("Judge Effects/Side/" + (j+1) + "/a (" + (a+1) + ")");
            }
            for(int b=0; b<7; b++){
                c_judgeSprite[j,b] = Resources.Load<Sprite>("Judge Effects/Center/" + (j+1) + "/a (" + (b+1) + ")");
            }
        }

        // Session receives the note count and the maximum point total computed above before any
        // judgement is pushed.
        Session.GameInit(totalNotes, totalAchts);
        // Puts the knobs in the normal layout at once, with the middle knob hidden (alpha 0) and
        // the outer ones opaque.
        for(int k=0; k<3; k++){
            knobPos[k] = knobPosNormal[k];
            knob[k].MoveToAndChangeAlpha(knobPosNormal[k], centerHints[k], (k==1?0:1));
        }

        // Every pool object is created inactive, because AcquireFromPool treats an inactive object
        // as free. Note objects get a NoteController2 added here, which Update then drives through
        // UpdateNote and shouldRender.
        hintSectorPool = new GameObject[hintSectorPoolSize];
        for(int h=0; h<hintSectorPoolSize; h++){
            hintSectorPool[h] = Instantiate(hintSector) as GameObject;
            hintSectorPool[h].SetActive(false);
        }
        s_judgeEffectPool = new GameObject[s_judgeEffectPoolSize];
        for(int j=0; j<s_judgeEffectPoolSize; j++){
            s_judgeEffectPool[j] = Instantiate(s_judgeEffect) as GameObject;
            s_judgeEffectPool[j].SetActive(false);
        }

        c_judgeEffectPool = new GameObject[c_judgeEffectPoolSize];
        for(int j=0; j<c_judgeEffectPoolSize; j++){
            c_judgeEffectPool[j] = Instantiate(c_judgeEffect) as GameObject;
            c_judgeEffectPool[j].SetActive(false);
        }
        
        s_clickPool = new GameObject[s_clickPoolSize];
        for(int s=0; s<s_clickPoolSize; s++){
            s_clickPool[s] = Instantiate(s_click) as GameObject;
            s_clickPool[s].AddComponent<NoteController2>();
            s_clickPool[s].SetActive(false);
        }
        c_clickPool = new GameObject[c_clickPoolSize];
        for(int c=0; c<c_clickPoolSize; c++){
            c_clickPool[c] = Instantiate(c_click) as GameObject;
            c_clickPool[c].AddComponent<NoteController2>();
            c_clickPool[c].SetActive(false);
        }
        dragPool = new GameObject[dragPoolSize];
        for(int r=0; r<dragPoolSize; r++){
            dragPool[r] = Instantiate(drag) as GameObject;
            dragPool[r].AddComponent<NoteController2>();
            dragPool[r].SetActive(false);
        }
        s_holdPool = new GameObject[s_holdPoolSize];
        for(int s=0; s<s_holdPoolSize; s++){
            s_holdPool[s] = Instantiate(s_hold) as GameObject;
            s_holdPool[s].AddComponent<NoteController2>();
            s_holdPool[s].SetActive(false);
        }
        c_holdPool = new GameObject[c_holdPoolSize];
        for(int c=0; c<c_holdPoolSize; c++){
            c_holdPool[c] = Instantiate(c_hold) as GameObject;
            c_holdPool[c].AddComponent<NoteController2>();
            c_holdPool[c].SetActive(false);
        }
        d_holdPool = new GameObject[d_holdPoolSize];
        for(int r=0; r<d_holdPoolSize; r++){
            d_holdPool[r] = Instantiate(d_hold) as GameObject;
            d_holdPool[r].AddComponent<NoteController2>();
            d_holdPool[r].SetActive(false);
        }

        // headCursor -1 means no note is spawned yet. The -9999 clock values keep everything timed
        // in the past-facing checks idle until GameLoop seeks the track and syncs floatTime.
        gameStatus=0;
        headCursor=-1;
        tailCursor=0;
        returnedTime=-9999;
        trackTime=-9999;
        floatTime=-9999;
        oldVibrateCount=-1;
        oldVibrateStage=-1;

        // Vibration runs at 120 bpm (one pulse per 500 ms) from 60081 ms. The second entry, with
        // bpm 0, only marks 124581 ms as the end, because Update never vibrates in the last stage.
        vibrateData = new DataManager.bgVibrationData[2];
        vibrateData[0] = new DataManager.bgVibrationData();
        vibrateData[0].bpm = 120;
        vibrateData[0].start = 60081;
        vibrateData[1] = new DataManager.bgVibrationData();
        vibrateData[1].bpm = 0;
        vibrateData[1].start = 124581;

        topLeft.color = Color.white;
        bottomRight.color = Color.white;

        // Requires an object named "Game Gate(Clone)" in the scene, otherwise GetComponent is
        // called on null. GameLoop waits for that object to disappear before it continues.
        GameObject.Find("Game Gate(Clone)").GetComponent<GameGateController>().StartState(2);

        StartCoroutine(GameLoop());
    }

    /// <summary>
    /// Each frame while gameStatus is 1, advances the clock and handles hints, layout, vibration,
    /// note spawning and note resolution, in that order. Touch input is read on every frame, but
    /// judging a touch down also requires gameStatus 1.
    /// </summary>
    void Update(){
        if(gameStatus==1){
            // Updates the value used for internal timing

            if(track.isPlaying){
                // floatTime advances by the frame time in ms. track.timeSamples / 44.1 converts
                // samples at 44.1 kHz to ms. If floatTime lags that value by more than 30 ms it
                // snaps forward; it is never pulled backward. For example, 441000 samples is 10000
                // ms, and a floatTime of 9960 snaps to 10000.
                floatTime += Time.deltaTime*1000;
                
                //Correction when the value is abnormal
                if(floatTime - track.timeSamples / 44.1f < -30.0f){
                    floatTime = track.timeSamples / 44.1f;
                }
            }else{
                // The track stopped while running; GameLoop's last wait ends on this. It is why
                // GameLoop always sets gameStatus to 2 before pausing the track.
                gameStatus=3;
            }

            // For example, floatTime 3081.4 with a latency of 50 gives trackTime 3031.
            trackTime = Mathf.RoundToInt(floatTime) - Session.latency;

            // Center hints
            for(int c=0; c<3; c++){
                bool encountered = false;
                // Consumes every timing already reached, but starts the animation only once per
                // frame even if several timings passed together.
                while(centerHintCursor[c] < centerHintTimings[c].Count && trackTime >= centerHintTimings[c][centerHintCursor[c]]){
                    centerHintCursor[c]++;
                    encountered=true;
                }
                if(encountered) centerHints[c].StartAnimation(c);
            }

            // Graviton hints
            bool graHintStart = false;
            while(graHintCursor < graHintTimings.Count && trackTime >= graHintTimings[graHintCursor]){
                graHintStart=true;
                graHintCursor++;
            }
            if(graHintStart){
                foreach(GraHintController g in graHints){
                    g.StartAnimation();
                }
            }

            // Mode changes
            bool foundNewMode = false;
            // The first transition that has not ended decides the layout. If its start is still
            // ahead, even t means normal now and odd t means gravitas now. Inside its window, the
            // knobs interpolate by progress. For example, with transitions at 40000 and 46000,
            // each 1000 ms long, trackTime 40500 places the knobs halfway with middle alpha 0.5,
            // and 43000 finds t = 1 still ahead, so the layout is gravitas.
            for(int t=0; t<totalTransits && !foundNewMode; t++){
                if(trackTime < transits[t].startTime){
                    if(t%2==0 && graState!=0){
                        graState=0;
                        for(int k=0; k<3; k++){
                            knobPos[k] = knobPosNormal[k];
                            knob[k].MoveToAndChangeAlpha(knobPos[k], centerHints[k], (k==1?0:1));
                        }
                    }else if(t%2==1 && graState!=2){
                        graState=2;
                        for(int k=0; k<3; k++){
                            knobPos[k] = knobPosGravitas[k];
                            knob[k].MoveToAndChangeAlpha(knobPos[k], centerHints[k], 1.0f);
                        }
                    }
                    foundNewMode=true;
                }else if(trackTime>=transits[t].startTime && trackTime<transits[t].startTime+transits[t].length){
                    // Fraction of the transition elapsed, from 0 up to just under 1. length must
                    // be non-zero, which the window test already needs for the branch to be
                    // reached.
                    float progress = (float)(trackTime-transits[t].startTime) / (float)(transits[t].length);
                    if(t%2==0){
                        graState=1;
                        for(int k=0; k<3; k++){
                            knobPos[k] = Vector3.Lerp(knobPosNormal[k], knobPosGravitas[k], progress);

                            knob[k].MoveToAndChangeAlpha(knobPos[k], centerHints[k], (k==1?progress:1));
                        }
                    }else{
                        graState=3;
                        for(int k=0; k<3; k++){
                            knobPos[k] = Vector3.Lerp(knobPosGravitas[k], knobPosNormal[k], progress);

                            knob[k].MoveToAndChangeAlpha(knobPos[k], centerHints[k], (k==1?1-progress:1));
                        }
                    }
                    foundNewMode=true;
                }
            }
            // Past the last transition, or with none, the normal layout is set every frame.
            if(!foundNewMode){
                for(int k=0; k<3; k++){
                    knobPos[k] = knobPosNormal[k];
                    knob[k].MoveToAndChangeAlpha(knobPos[k], centerHints[k], (k==1?0:1));
                }
                graState = 0;
            }

            // Steps the stage forward past every stage start already reached, starting from last
            // frame's stage (-1 before the first).
            int currentStage=oldVibrateStage;
            while(currentStage < vibrateData.Length-1 && trackTime >= vibrateData[currentStage+1].start){
                currentStage++;
            }
            if(currentStage >= 0 && currentStage < vibrateData.Length-1){
                // Whole beats since the stage start. For example, at 61081 in stage 0 (start
                // 60081, 120 bpm), 1000 * 120 / 60000 gives 2.
                int currentCount = Mathf.FloorToInt((trackTime-vibrateData[currentStage].start) * vibrateData[currentStage].bpm / 60000f);

                // Pulses once each time the beat count or the stage changes, so once per beat.
                if(currentCount != oldVibrateCount || currentStage != oldVibrateStage){
                    bgControl.Vibrate();
                }

                oldVibrateCount=currentCount;
            }
            oldVibrateStage = currentStage;

            //Check if new notes should be loaded
            while(headCursor<totalNotes-1 && trackTime >= notes[headCursor+1].startTime - 1000){
                headCursor++;
                if(notes[headCursor].type==0){
                    if(notes[headCursor].holdLength==0){
                        notes[headCursor].prefab = AcquireFromPool(s_clickPool);
                        if(notes[headCursor].prefab!=null) notes[headCursor].prefab.transform.Find("sclick").GetComponent<SpriteRenderer>().sprite = s_clickSprite[notes[headCursor].knob];
                    }else{
                        notes[headCursor].prefab = AcquireFromPool(s_holdPool);
                        if(notes[headCursor].prefab!=null) notes[headCursor].prefab.transform.Find("sclick").Find("sclick").GetComponent<SpriteRenderer>().sprite = s_clickSprite[notes[headCursor].knob];
                    }
                }else if(notes[headCursor].type==1){
                    if(notes[headCursor].holdLength==0){
                        notes[headCursor].prefab = AcquireFromPool(c_clickPool);
                    }else{
                        notes[headCursor].prefab = AcquireFromPool(c_holdPool);
                        if(notes[headCursor].prefab!=null) notes[headCursor].prefab.transform.Find("choldbase").GetComponentInChildren<SpriteRenderer>().sprite = c_baseSprite[notes[headCursor].knob];
                    }
                }else if(notes[headCursor].type==2){
                    if(notes[headCursor].holdLength==0){
                        notes[headCursor].prefab = AcquireFromPool(dragPool);
                        if(notes[headCursor].prefab!=null) notes[headCursor].prefab.transform.Find("drag").gameObject.GetComponent<SpriteRenderer>().sprite = dragSprite[notes[headCursor].knob];
                    }else{
                        notes[headCursor].prefab = AcquireFromPool(d_holdPool);
                        if(notes[headCursor].prefab!=null) notes[headCursor].prefab.transform.Find("drag").Find("drag").GetComponent<SpriteRenderer>().sprite = dragSprite[notes[headCursor].knob];
                    }
                }
                notes[headCursor].status=0;
                if(notes[headCursor].prefab!=null){
                    if(notes[headCursor].type==0){
                        notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = (notes[headCursor].simul?s_simulSprite:null);
                    }else if(notes[headCursor].type==1){
                        notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = (notes[headCursor].simul?c_simulSprite:null);
                    }else if(notes[headCursor].type==2){
                        notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = (notes[headCursor].simul?d_simulSprite:null);
                    }
                    // Hands the note index and data to its controller before rendering is switched
                    // on.
                    notes[headCursor].prefab.GetComponent<NoteController2>().UpdateNote(headCursor, notes[headCursor]);
                    notes[headCursor].prefab.GetComponent<NoteController2>().shouldRender=true;
                }
            }

            // Match with notes
            for(int c=tailCursor; c<=headCursor; c++){
                if(notes[c].status == 0 && trackTime >= notes[c].startTime && Session.gameMode==2){
                    if(notes[c].type!=1){ //Not center note
                        // Autoplay turns side and drag knobs straight to the note angle. Center
                        // notes have no angle to face.
                        knob[notes[c].knob].HardRotate(notes[c].angle);
                    }
                    // An autoplay hold is started with a COOL head (6), and the Freed branch below
                    // ends it when its length has passed.
                    if(notes[c].holdLength>0){
                        notes[c].holdTime = notes[c].startTime;
                        notes[c].status = 1;
                        notes[c].headJudge=6;
                    }else{
                        if(notes[c].prefab!=null){
                            notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                            notes[c].prefab.SetActive(false);
                        }
                        notes[c].prefab = null;
                        notes[c].status=2;
                        StartJudgeEffect(notes[c], 6);
                        // tailCursor moves only over a contiguous run of finished notes. A note
                        // finished ahead of an unfinished one stays inside the scan range until
                        // the gap closes.
                        while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                            tailCursor++;
                        }
                        // Finds the next note in the whole chart on the same knob. If it is a
                        // drag, the knob starts rotating smoothly toward its angle, timed to its
                        // start.
                        int nextType=-1, nextIndex=-1;
                        for(int temp=c+1; temp<totalNotes && nextType==-1; temp++){
                            if(notes[temp].knob == notes[c].knob){
                                nextType=notes[temp].type;
                                nextIndex=temp;
                            }
                        }
                        if(nextType==2){
                            knob[notes[c].knob].StartSmoothRotate(notes[nextIndex].angle, notes[nextIndex].startTime);
                        }
                    }   
                    if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                    notes[c].hintSector=null;
                }else if(notes[c].status == 0 && trackTime >= notes[c].startTime + 400){ //Oversleep
                    if(notes[c].prefab!=null){
                        notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                        notes[c].prefab.SetActive(false);
                    }
                    if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                    notes[c].prefab = null;
                    notes[c].hintSector=null;
                    notes[c].status=2;
                    StartJudgeEffect(notes[c], 0);
                    while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                        tailCursor++;
                    }
                }else if(notes[c].status == 0 && trackTime >= notes[c].startTime - 500){ //Hint - Currently only appears for S and D notes
                    if(notes[c].hintSector==null && notes[c].type!=1){
                        notes[c].hintSector = AcquireFromPool(hintSectorPool);
                        if(notes[c].hintSector!=null){
                            // The note index as sorting order draws later notes' hints above
                            // earlier ones.
                            notes[c].hintSector.GetComponentInChildren<SpriteRenderer>().sortingOrder = c;
                            notes[c].hintSector.transform.localScale = Vector3.zero;
                        }
                    }
                }else if(notes[c].status == 1 && trackTime >= notes[c].startTime + notes[c].holdLength){ //Freed!
                    if(notes[c].prefab!=null){
                        notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                        notes[c].prefab.SetActive(false);
                    }
                    notes[c].prefab = null;
                    notes[c].status=2;
                    for(int t=0; t<16; t++) if(holdingNote[t]==c) holdingNote[t]=-1;
                    StartJudgeEffect(notes[c], notes[c].headJudge);
                    while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                        tailCursor++;
                    }
                    int nextType=-1, nextIndex=-1;
                    for(int temp=c+1; temp<totalNotes && nextType==-1; temp++){
                        if(notes[temp].knob == notes[c].knob){
                            nextType=notes[temp].type;
                            nextIndex=temp;
                        }
                    }
                    if(nextType==2){
                        knob[notes[c].knob].StartSmoothRotate(notes[nextIndex].angle, notes[nextIndex].startTime);
                    }
                }
            }
        }

        // Input
            if(CrossPlatformInput.touchCount>0){
                for(int t=0; t<16; t++){
                    if(CrossPlatformInput.touches[t].phase >= 0){
                        Vector3 tempPos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[t].position);
                        if(CrossPlatformInput.TouchDown(t)){
                            // Taps count only while running and outside autoplay. Knobs under the
                            // finger rotate to face it first. Then the scan stops at the first
                            // judgeable waiting note, or at the first note more than 400 ms ahead,
                            // so one tap judges at most one note.
                            if(gameStatus==1 && Session.gameMode!=2){
                                //Rotate knob by touching
                                SetKnobRotationByFinger(tempPos);

                                bool foundAnyTargets = false;
                                for(int c=tailCursor; c<=headCursor && !foundAnyTargets; c++){
                                    if(trackTime < notes[c].startTime-400){
                                        foundAnyTargets=true;
                                    }else if(notes[c].status == 0 && judgeable(tempPos, notes[c])){
                                        foundAnyTargets = true;
                                        // Windows are symmetric in ms: within 34 gives 6, 50 gives
                                        // 5, 67 gives 4, 134 gives 3 and 267 gives 2. Anything
                                        // else reaching here, between 268 and 400 ms early, gives
                                        // 1. For example, a tap 40 ms late gives 5. Late taps
                                        // beyond 400 ms never get here, because the Update loop
                                        // has already missed the note this frame.
                                        int timing = trackTime - notes[c].startTime;
                                        if(notes[c].holdLength>0){ //Hold note
                                            if(timing >= -34 && timing <= 34){ //COOL - Judge code 6
                                                notes[c].headJudge=6;
                                            }else if(timing >= -50 && timing <= 50){ //FTLEnd - Judge code 5
                                                notes[c].headJudge=5;
                                            }else if(timing >= -67 && timing <= 67){ //FTLHold - Judge code 4
                                                notes[c].headJudge=4;
                                            }else if(timing >= -134 && timing <= 134){ //SAFE - Judge code 3
                                                notes[c].headJudge=3;
                                            }else if(timing >= -267 && timing <= 267){ //FAST - Judge code 2
                                                notes[c].headJudge=2;
                                            }else{ //FAIL - Judge code 1
                                                if(notes[c].prefab!=null){
                                                    notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                                                    notes[c].prefab.SetActive(false);
                                                }
                                                notes[c].prefab = null;
                                                notes[c].status=2;
                                                StartJudgeEffect(notes[c], 1);
                                                while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                                                    tailCursor++;
                                                }
                                            }

                                            if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                                            notes[c].hintSector=null;

                                            // Any passing head starts the hold and ties it to this
                                            // touch slot for the release checks.
                                            if(notes[c].headJudge>1){
                                                notes[c].holdTime = trackTime;
                                                notes[c].status = 1;
                                                holdingNote[t]=c;
                                            }
                                        }else{ //Not hold note
                                            if(notes[c].prefab!=null){
                                                notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                                                notes[c].prefab.SetActive(false);
                                            }
                                            if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                                            notes[c].prefab = null;
                                            notes[c].hintSector=null;
                                            notes[c].status=2;
                                            if(timing >= -34 && timing <= 34){ //COOL - Judge code 6
                                                StartJudgeEffect(notes[c], 6);
                                            }else if(timing >= -50 && timing <= 50){ //FTLEnd - Judge code 5
                                                StartJudgeEffect(notes[c], 5);
                                            }else if(timing >= -67 && timing <= 67){ //FTLHold - Judge code 4
                                                StartJudgeEffect(notes[c], 4);
                                            }else if(timing >= -134 && timing <= 134){ //SAFE - Judge code 3
                                                StartJudgeEffect(notes[c], 3);
                                            }else if(timing >= -267 && timing <= 267){ //FAST - Judge code 2
                                                StartJudgeEffect(notes[c], 2);
                                            }else{ //FAIL - Judge code 1
                                                StartJudgeEffect(notes[c], 1);
                                            }   
                                            while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                                                tailCursor++;
                                            }

                                            
                                        }
                                    }
                                }
                            }
                        }else if(CrossPlatformInput.TouchHeld(t) && Session.gameMode!=2){
                            // Rotate knob by touching
                            SetKnobRotationByFinger(tempPos);

                            // Release if the slide note is being held and the finger deviated
                            if(holdingNote[t]==-1){
                                // Only type 2 notes count, and only from their start time onward,
                                // because the scan stops at the first note not yet due. The
                                // windows are therefore one-sided and twice as wide, with no FAIL:
                                // a slide 90 ms late gives 5, and over 267 ms gives 2.
                                bool foundAnyTargets = false;
                                for(int c=tailCursor; c<=headCursor && !foundAnyTargets; c++){
                                    if(trackTime < notes[c].startTime){
                                        foundAnyTargets=true;
                                    }else if(notes[c].type == 2 && notes[c].status == 0 && judgeable(tempPos, notes[c])){
                                        foundAnyTargets = true;
                                        int timing = trackTime - notes[c].startTime;
                                        if(notes[c].holdLength>0){ //Hold note
                                            if(timing <= 67){ //COOL - Judge code 6
                                                notes[c].headJudge=6;
                                            }else if(timing <= 100){ //FTLEnd - Judge code 5
                                                notes[c].headJudge=5;
                                            }else if(timing <= 134){ //FTLHold - Judge code 4
                                                notes[c].headJudge=4;
                                            }else if(timing <= 267){ //SAFE - Judge code 3
                                                notes[c].headJudge=3;
                                            }else{ //FAST - Judge code 2
                                                notes[c].headJudge=2;
                                            }   

                                            if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                                            notes[c].hintSector=null;

                                            notes[c].holdTime = trackTime;
                                            notes[c].status = 1;
                                            holdingNote[t]=c;
                                        }else{ //Not hold note
                                            if(notes[c].prefab!=null){
                                                notes[c].prefab.GetComponent<NoteController2>().shouldRender=false;
                                                notes[c].prefab.SetActive(false);
                                            }
                                            if(notes[c].hintSector!=null) notes[c].hintSector.SetActive(false);
                                            notes[c].prefab = null;
                                            notes[c].hintSector=null;
                                            notes[c].status=2;
                                            if(timing <= 67){ //COOL - Judge code 6
                                                StartJudgeEffect(notes[c], 6);
                                            }else if(timing <= 100){ //FTLEnd - Judge code 5
                                                StartJudgeEffect(notes[c], 5);
                                            }else if(timing <= 134){ //FTLHold - Judge code 4
                                                StartJudgeEffect(notes[c], 4);
                                            }else if(timing <= 267){ //SAFE - Judge code 3
                                                StartJudgeEffect(notes[c], 3);
                                            }else{ //FAST - Judge code 2
                                                StartJudgeEffect(notes[c], 2);
                                            }   
                                            while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                                                tailCursor++;
                                            }

                                            
                                        }
                                    }
                                }
                            // If the note is held and it should release, release the note
                            // The judgement is (start time + hold length)
                            }else if(!judgeable(tempPos, notes[holdingNote[t]])){
                                int timing = trackTime - notes[holdingNote[t]].startTime - notes[holdingNote[t]].holdLength;
                                if(notes[holdingNote[t]].prefab!=null){
                                    notes[holdingNote[t]].prefab.GetComponent<NoteController2>().shouldRender=false;
                                    notes[holdingNote[t]].prefab.SetActive(false);
                                }
                                notes[holdingNote[t]].prefab = null;
                                notes[holdingNote[t]].status=2;
                                // Judge is maximum the judge of head note
                                if(timing >= -34){
                                    StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge);
                                }else if(timing >= -50){
                                    StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<5 ? notes[holdingNote[t]].headJudge : 5);
                                }else if(timing >= -67){
                                    StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<4 ? notes[holdingNote[t]].headJudge : 4);
                                }else if(timing >= -134){
                                    StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<3 ? notes[holdingNote[t]].headJudge : 3);
                                }else{
                                    StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<2 ? notes[holdingNote[t]].headJudge : 2);
                                }   
                                while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                                    tailCursor++;
                                }
                                // Frees the slot so the same finger can catch another drag.
                                holdingNote[t]=-1;
                            }
                        }
                        // Lifting a finger releases its hold under the same capped judgement as
                        // sliding off. A finger that lasts past the hold end never gets here,
                        // because Update has already finished the note and cleared the slot.
                        if(CrossPlatformInput.TouchUp(t) && holdingNote[t]!=-1 && Session.gameMode!=2){
                            // Release when finger is up
                            // The judgement is (start time + hold length)
                            int timing = trackTime - notes[holdingNote[t]].startTime - notes[holdingNote[t]].holdLength;
                            if(notes[holdingNote[t]].prefab!=null){
                                notes[holdingNote[t]].prefab.GetComponent<NoteController2>().shouldRender=false;
                                notes[holdingNote[t]].prefab.SetActive(false);
                            }
                            notes[holdingNote[t]].prefab = null;
                            notes[holdingNote[t]].status=2;
                            // Judge is maximum the judge of head note
                            if(timing >= -34){
                                StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge);
                            }else if(timing >= -50){
                                StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<5 ? notes[holdingNote[t]].headJudge : 5);
                            }else if(timing >= -67){
                                StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<4 ? notes[holdingNote[t]].headJudge : 4);
                            }else if(timing >= -134){
                                StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<3 ? notes[holdingNote[t]].headJudge : 3);
                            }else{
                                StartJudgeEffect(notes[holdingNote[t]], notes[holdingNote[t]].headJudge<2 ? notes[holdingNote[t]].headJudge : 2);
                            }   
                            while(tailCursor < totalNotes && notes[tailCursor].status == 2){
                                tailCursor++;
                            }
                            holdingNote[t]=-1;
                        }
                    }
                }
            }
    }

    /// <summary>
    /// True when a touch at pos counts as on the note. Center notes need only a distance under 1.18
    /// from the note's knob. Side and drag notes need a distance under 1.8 and an angle close to
    /// the note angle. Distances are measured from knobPos, so during a transition they use the
    /// interpolated position.
    /// </summary>
    public bool judgeable(Vector3 pos, Note note){
        float relativeX = pos.x - knobPos[note.knob].x;
        float relativeY = pos.y - knobPos[note.knob].y;
        float dist = Mathf.Sqrt(relativeX*relativeX + relativeY*relativeY);
        if(note.type==1){
            return dist < 1.18f;
        }else{
            if(dist>=1.8f){
                return false;
            }else{
                // Angle in degrees measured clockwise from straight up. A point directly right of
                // the knob gives 90.
                float angle = 90 - Mathf.Rad2Deg*Mathf.Atan2(relativeY, relativeX);
                if(angle<0) angle+=360;
                // Shortest angular difference on the circle. For example, a touch straight above
                // the knob is angle 0, and against note angle 350 the raw difference 350 becomes
                // 10.
                float angleDiff = Mathf.Abs(angle-note.angle);
                if(angleDiff>180) angleDiff = 360-angleDiff;
                // Drag taps accept within 36 degrees of the note angle, and side notes and drag
                // holds within 66. Any other type returns false.
                if(note.type == 2 && note.holdLength==0){
                    return angleDiff < 36;
                }else if(note.type == 0 || (note.type == 2 && note.holdLength>0)){
                    return angleDiff < 66;
                }else{
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Turns every knob within 1.8 units of the touch to face it, using the same angle convention
    /// as judgeable. In the normal layout the knobs are about 1.7 apart, so a touch at (-0.85,
    /// -0.05) is in range of both knob 0 and knob 1 and turns both.
    /// </summary>
    public void SetKnobRotationByFinger(Vector3 pos){
        float relativeX, relativeY, dist;
        for(int k=0; k<3; k++){
            relativeX = pos.x - knobPos[k].x;
            relativeY = pos.y - knobPos[k].y;
            dist = Mathf.Sqrt(relativeX*relativeX + relativeY*relativeY);
            if(dist <= 1.8f){
                float angle = 90 - Mathf.Rad2Deg*Mathf.Atan2(relativeY, relativeX);
                if(angle<0) angle+=360;
                knob[k].HardRotate(angle);
            }
        }
    }

    /// <summary>
    /// Records a judgement only while running; calls made while gameStatus is not 1 are ignored
    /// entirely. The Session category is 1 for a side or drag tap, 2 for a side or drag hold, 2 for
    /// a center tap and 4 for a center hold, matching the 100/200/200/400 weights in Start.
    /// </summary>
    private void StartJudgeEffect(Note note, int judge){
        if(gameStatus==1){

            //Push Judge
            Session.PushJudge((note.type==1?2:1) * (note.holdLength>0 ? 2 : 1), judge);
            
            //Start Animation
            if(judge!=0){ //No judge effect on fail
                // If the effect pool is exhausted, the judgement still counts; only the animation
                // is skipped.
                GameObject tempObj = AcquireFromPool(note.type==1 ? c_judgeEffectPool : s_judgeEffectPool);
                if(tempObj!=null) tempObj.GetComponent<JudgeEffectController2>().Initialize(note.knob, note.angle, note.type==1, judge);
            }
            
            // The combo display is updated for every judgement, misses included. The scoreboard is
            // refreshed only for judge values above 0.
            knob[note.knob].UpdateCombo(Session.combo, judge);
            if(judge>0)scoreboard.UpdateValue(Session.totalScore, Session.accuracy);
        }
    }

    /// <summary>
    /// Scripts the tutorial. Every segment follows the same pattern: set gameStatus 2, seek the
    /// track, resync the clock, set gameStatus 1, wait for a trackTime, set 2 again, pause, wait 30
    /// frames, show a message panel, wait until the panel object is gone, then resume. gameStatus
    /// is always set to 2 before a pause, so Update does not read the paused track as finished.
    /// </summary>
    private IEnumerator GameLoop(){
        while(GameObject.Find("Game Gate(Clone)")!=null){
            yield return null;
        }

        // Fades the corner sprites from alpha 1 to 0.7 over 31 steps. The last step does not
        // yield, so the loop exits right after setting 0.7.
        for(int count = 0; count <= 30; count++){
            Color alpha = new Color(1f, 1f, 1f, 1f - count/100f);
            topLeft.color=alpha;
            bottomRight.color=alpha;
            if(count < 30) yield return null;
        }

        // Starts the background music. track is played and paused at once, so later UnPause calls
        // have something to resume.
        gameStatus = 2;
        bgmTrack.Play();
        // Intro1
        yield return null; track.Play(); track.Pause();
        
        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialintro"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialbasic1"));
        // Optional pages are added only when their locale string is non-empty, so a language can
        // use fewer pages.
        if(DataManager.LocaleString("tutorialbasic2")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialbasic2"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialnotes"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        // The panel gets a reference back to this script. The loop below waits until the panel
        // object is destroyed.
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        gameStatus = 2;
        // Seeking to the segment time plus latency makes trackTime (floatTime minus latency) start
        // at the segment time. For example, with latency 50 the track seeks to 3.131 s, floatTime
        // becomes about 3131 and trackTime 3081.
        track.time = (3081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        // Running is switched on only after the clock is resynced, so Update's first running frame
        // uses the new time.
        gameStatus=1;
        while(trackTime < 3581) yield return null;
        //Side tap
        gameStatus=2;
        // Paused 500 ms into the segment, so the player sees the notes approach before the
        // explanation appears.
        track.Pause();

        // Waits 30 frames so the paused scene is visible before the panel covers it.
        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialsidetap1"));
        if(DataManager.LocaleString("tutorialsidetap2")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialsidetap2"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        // No seek here: the track resumes where it paused and runs until 5081.
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 5081) yield return null;
        //Side hold
        gameStatus=2;
        // Jumps forward to the next segment. Only the seek and the clock resync are repeated,
        // since the track is already playing.
        track.time = (8081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 8581) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialsidehold1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialsidehold2"));
        if(DataManager.LocaleString("tutorialsidehold3")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialsidehold3"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 11081) yield return null;
        //Center click
        gameStatus=2;
        // The center click segment uses the same seek, pause and panel pattern, starting at 13081.
        track.time = (13081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 13581) yield return null;
        //Center message - click
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialcentertap1"));
        if(DataManager.LocaleString("tutorialcentertap2")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialcentertap2"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 15081) yield return null;
        //Center hold
        gameStatus=2;
        // The center hold segment starts at 18081 and pauses at 18581.
        track.time = (18081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 18581) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;
        
        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialcenterhold1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialcenterhold2"));
        if(DataManager.LocaleString("tutorialcenterhold3")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialcenterhold3"));
        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 21081) yield return null;
        //Radian drag
        gameStatus=2;
        // The drag segment starts at 23081 and runs to 26831 after its panel.
        track.time = (23081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 23581) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialdrag1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialdrag2"));
        if(DataManager.LocaleString("tutorialdrag3")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialdrag3"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 26831) yield return null;
        //Radian hold
        gameStatus=2;
        // The drag hold segment pauses at 28956 and resumes until 31456.
        track.time = (28081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 28956) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialdraghold1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialdraghold2"));
        if(DataManager.LocaleString("tutorialdraghold3")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialdraghold3"));
        if(DataManager.LocaleString("tutorialdraghold4")!=string.Empty) tutorialMsg.Add(DataManager.LocaleString("tutorialdraghold4"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 31456) yield return null;
        // Plays 33081 to 33581, then pauses for the simultaneous-note message.
        gameStatus=2;
        track.time = (33081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 33581) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;
        
        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialsimul"));
        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 36081) yield return null;
        //Gravitation mode
        gameStatus=2;
        // The gravitation segment pauses at 39581. After its panel it runs to 47081, across the
        // chart's layout transitions.
        track.time = (39081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
        gameStatus=1;
        while(trackTime < 39581) yield return null;
        gameStatus=2;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;

        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialgratrans1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialgratrans2"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        while(trackTime < 47081) yield return null;
        //Revert to normal mode
        
        gameStatus=2;
        // Jumps to the free segment at 58081 and fades the music from 0.58 to 0 over 30 frames, as
        // (29 - count) / 30 * 0.6, while the track keeps running.
        track.time = (58081 + Session.latency) * 0.001f;
        track.UnPause(); returnedTime = track.timeSamples; floatTime = returnedTime / 44.1f;
        trackTime = Mathf.RoundToInt(floatTime) - Session.latency;

        gameStatus=1;
        for(int count = 0; count < 30; count++){
            bgmTrack.volume = (29-count)/30f * 0.6f;
            yield return null;
        }
        bgmTrack.Stop();
        gameStatus=2;
        // gameMode 0 turns off autoplay, so from here the player's touches judge notes and misses
        // can occur.
        Session.gameMode=0;
        track.Pause();

        for(int frame=0; frame<30; frame++) yield return null;
        
        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialintroend"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;
        track.UnPause();
        gameStatus = 1;
        
        // The final segment plays until the track stops, when Update sets gameStatus to 3.
        while(gameStatus<3){
            yield return null;
        }

        // Restores the Session values saved in Start before the scene is left.
        Session.centerSpeed=originalCenterSpeed;
        Session.sideSpeed=originalSideSpeed;
        Session.gameMode=originalGameMode;
        
        tutorialMsg.Clear();
        tutorialMsg.Add(DataManager.LocaleString("tutorialend1"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialend2"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialend3"));
        tutorialMsg.Add(DataManager.LocaleString("tutorialend4"));

        tutorialPanel = Instantiate(tutorialPrefab) as GameObject;
        tutorialPanel.GetComponent<TutorialPanelScript>().parentWindow = gameObject.GetComponent<TutorialMainScript>();
        
        while(tutorialPanel!=null) yield return null;

        // Plays the effect sound and starts a new gate with state 1, labeled with the localized
        // free mode name. The Songs scene starts loading asynchronously only once the gate reports
        // shut.
        GetComponent<AudioSource>().PlayOneShot(sfx);
        gate = (Instantiate(gatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
        gate.SetName(DataManager.LocaleString("freemode"));
        gate.StartState(1);

        while(!gate.shut){
            yield return null;
        }

        Instantiate(loadingLogo, new Vector3(3.6f,-2, 0), Quaternion.identity);
        SceneManager.LoadSceneAsync("Songs");
    }
}
