/*
 * Runs one play session of a rhythm chart on three rotating knobs. Start reads the selected chart
 * text into Transition and Note arrays, derives the timings for the tap sound, center hints and
 * transition hints, sizes and fills the object pools by simulating how many objects of each kind
 * overlap, and then starts GameLoop. GameLoop waits for the entry gate to disappear, fades the
 * corner sprites and starts the audio; afterwards it watches gameStatus to resume from a pause or
 * to move to the next scene. While gameStatus is 1, Update derives trackTime from the audio clock,
 * fires hints, moves the knobs through transitions, spawns notes and judges touches or auto play.
 * Every result goes through StartJudgeEffect, which updates Session, the score board and the
 * control gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GameMainScript : MonoBehaviour
{
	public ScoreController scoreboard;
	public Text songName, diff, level;
	public SpriteRenderer background, mask_black, mask_white;
	public AudioSource track;
	public KnobController[] knob = new KnobController[3];
	public CenterHintController[] centerHints = new CenterHintController[3];
	public GraHintController[] graHints = new GraHintController[2];
	public Color[] diffColors = new Color[5];
	public SpriteRenderer topLeft, bottomRight;
	public GameObject gatePrefab, loadingLogo;
	private GateController gate;
	public GameObject gameGatePrefab;
	private GameGateController gameGate;
	public GaugeController ctrlGauge;
	public GameObject pausePopup;
	public BackgroundVibrationControl bgControl;
	private DataManager.bgVibrationData[] vibrateData;
	private int oldVibrateStage, oldVibrateCount;
	public SpriteRenderer pause;
	public Sprite pauseSpr, pause2Spr;
	/// <summary>
	/// Indexed [judge set 1..4, frame], loaded in Start from the Side and Center judge effect
	/// folders. They are static, so every instance shares one copy and other code can read them
	/// without a reference to this component.
	/// </summary>
	public static Sprite[,] s_judgeSprite = new Sprite[4, 12], c_judgeSprite = new Sprite[4, 7];
	public Sprite[] s_clickSprite = new Sprite[3], dragSprite = new Sprite[3], c_baseSprite = new Sprite[3];
	public GameObject hintSector, s_click, c_click, drag, s_hold, c_hold, d_hold;
	public GameObject s_judgeEffect, c_judgeEffect;
	public Sprite s_simulSprite, c_simulSprite, d_simulSprite;
	/// <summary>
	/// Each size is the largest number of objects of that kind that Start's timing simulation finds
	/// alive at once, so the matching pool never has to grow during play.
	/// </summary>
	private int hintSectorPoolSize, s_clickPoolSize, c_clickPoolSize, dragPoolSize, s_holdPoolSize, c_holdPoolSize, d_holdPoolSize, s_judgeEffectPoolSize, c_judgeEffectPoolSize;
	private GameObject[] hintSectorPool, s_clickPool, c_clickPool, dragPool, s_holdPool, c_holdPool, d_holdPool, s_judgeEffectPool, c_judgeEffectPool;
	/// <summary>
	/// Notes stay in chart file order. Spawning in Update walks this array by index and stops at
	/// the first note that is not yet due, so the chart is expected to list notes by start time.
	/// </summary>
	private Note[] notes;
	/// <summary>
	/// One slot per touch index (0..15) holding the index of the note that touch is holding, or -1
	/// when the touch holds nothing.
	/// </summary>
	private int[] holdingNote = new int[16];
	private Transition[] transits;
	public int hintCursor, graHintCursor;
	/// <summary>
	/// Sorted millisecond timestamps consumed in order by hintCursor and graHintCursor; each cursor
	/// only moves forward.
	/// </summary>
	public List<int> hintTimings, graHintTimings;
	public int[] centerHintCursor = new int[3];
	public List<int>[] centerHintTimings = new List<int>[3];
	private int totalNotes, totalAchts, totalTransits;
	/// <summary>
	/// Milliseconds of audio position minus Session.latency. It is -9999 until GameLoop starts
	/// playback.
	/// </summary>
	public static int trackTime;
	private int returnedTime;
	private float floatTime;
	/// <summary>
	/// 1 means playing, 2 paused, 5 resume requested, 6 finished, 7 out of control, 8 retry and 9
	/// leave to song select. Values 5, 8 and 9 are never assigned in this class; GameLoop only
	/// reacts to them.
	/// </summary>
	public static int gameStatus;
	/// <summary>
	/// headCursor is the last spawned note index (-1 before any spawn). tailCursor is the first
	/// note whose status is not 2. Judging only scans tailCursor..headCursor.
	/// </summary>
	public static int headCursor, tailCursor;
	/// <summary>
	/// 0 means knobs at normal positions, 1 moving toward the gravitas layout, 2 at gravitas, 3
	/// moving back.
	/// </summary>
	private int graState;
	private Vector3[] knobPosNormal = new Vector3[] { new Vector3(-1.7f, -0.1f), Vector3.zero, new Vector3(1.7f, 0.1f) };
	private Vector3[] knobPosGravitas = new Vector3[] { new Vector3(-3.0f, -1.4f), Vector3.zero, new Vector3(3.0f, 1.4f) };
	/// <summary>
	/// Current knob centers in world units, shared statically and rewritten every playing frame;
	/// judgeable and SetKnobRotationByFinger measure finger distance from these points.
	/// </summary>
	public static Vector3[] knobPos = new Vector3[3];
	public AudioClip buttonSfx, endSfx;
	public AudioSource hintSfxSource;
	
	/// <summary>
	/// type is 0 for side click, 1 for center and 2 for drag. status is -1 before spawn, 0 spawned
	/// and waiting, 1 being held, 2 done. headJudge keeps the head grade (0..6) of a hold until its
	/// release is graded.
	/// </summary>
	public class Note
	{
		public int startTime, knob, angle, type, holdTime, holdLength, headJudge, status;
		public bool simul;
		public GameObject hintSector, prefab;
		
		public Note(int s = 0, int k = 0, int a = 0, int t = 0, int l = 0)
		{
			startTime = s;
			knob = k;
			angle = a;
			type = t;
			holdTime = 0;
			holdLength = l;
			headJudge = 0;
			status = -1;
			simul = false;
			hintSector = null;
			prefab = null;
		}
	}
	
	/// <summary>
	/// Returns the first inactive object after activating it, or null when every object is active;
	/// callers check for null and then play that note without a visible object. The loop increments
	/// the cursor once more after a match, so it is stepped back. Example: with three objects where
	/// only index 1 is inactive, the cursor ends at 2 and the decrement gives 1.
	/// </summary>
	public GameObject AcquireFromPool(GameObject[] pool)
	{
		bool found = false;
		int objectCursor;
		for(objectCursor = 0; objectCursor < pool.Length && !found; objectCursor++)
		{
			if(!pool[objectCursor].activeInHierarchy)
			{
				found = true;
			}
		}
		objectCursor--;
		if(found)
		{
			pool[objectCursor].SetActive(true);
			return pool[objectCursor];
		}
		else
		{
			print("Fail - Object Pool is Full");
			return null;
		}
	}
	
	public class Transition
	{
		public int startTime, length;
		
		public Transition(int s, int l)
		{
			startTime = s;
			length = l;
		}
	}
	
	void Start()
	{
		List<int> toHintSectorPool = new List<int>();
		List<int> toS_clickPool = new List<int>();
		List<int> toC_clickPool = new List<int>();
		List<int> toDragPool = new List<int>();
		List<int> toS_holdPool = new List<int>();
		List<int> toC_holdPool = new List<int>();
		List<int> toD_holdPool = new List<int>();
		List<int> toS_judgeEffectPool = new List<int>();
		List<int> toC_judgeEffectPool = new List<int>();
		
		hintSectorPoolSize = 0;
		s_clickPoolSize = 0;
		c_clickPoolSize = 0;
		dragPoolSize = 0;
		s_holdPoolSize = 0;
		c_holdPoolSize = 0;
		d_holdPoolSize = 0;
		s_judgeEffectPoolSize = 0;
		c_judgeEffectPoolSize = 0;
		
		// tapSound is a 0..100 setting mapped to the AudioSource's 0..1 volume.
		hintSfxSource.volume = Session.tapSound / 100.0f;
		for(int i = 0; i < 16; i++)
		{
			holdingNote[i] = -1;
		}
		// Clamps the chosen difficulty to the highest unlocked chart. Example: chartCursor 3 with
		// 2 charts unlocked gives chart 1.
		int currentChart = Mathf.Min(Session.chartCursor, DataManager.ShowDataAt(Session.selected).chartsUnlocked - 1);
		songName.text = DataManager.ShowDataAt(Session.selected).songName;
		diff.text = DataManager.diffNames[currentChart];
		diff.color = diffColors[currentChart];
		level.text = DataManager.ShowDataAt(Session.selected).level[currentChart].ToString();
		level.color = diffColors[currentChart];
		background.sprite = Resources.Load<Sprite>("Song Data/" + Session.songIDCursor + "/jacket_53");
		// Brightness 100 is neutral. Below it, a black mask gets alpha (100-b)/100, so 70 gives
		// 0.3. Above it, a white mask gets (b-100)/100, so 130 gives 0.3.
		if(Session.brightness <= 100)
		{
			mask_black.color = new Color(1.0f, 1.0f, 1.0f, (100-Session.brightness)/100.0f);
			mask_white.color = Color.clear;
		}
		else
		{
			mask_black.color = Color.clear;
			mask_white.color = new Color(1.0f, 1.0f, 1.0f, (Session.brightness-100)/100.0f);
		}
		track.clip = Resources.Load<AudioClip>("Song Data/" + Session.songIDCursor + "/music");
		// Stopped here so playback begins only when GameLoop calls Play.
		track.Stop();
		pause.sprite = pauseSpr;
		TextAsset chartContent = Resources.Load<TextAsset>("Song Data/" + Session.songIDCursor + "/chart_" + currentChart.ToString());
		// Lines split on CRLF only, and blank lines are dropped, so the section indices below
		// count non-empty lines only.
		string[] splittedText = chartContent.text.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		int transitTextLine = 0, notesTextLine = 0, endLine = 0;
		// Headers are matched by prefix, and a later repeat overwrites an earlier one. The code
		// expects [TRANSITIONS], then [NOTES], then [END], with data lines between them.
		for(int j = 0; j < splittedText.Length; j++)
		{
			if(splittedText[j].Length >= "[TRANSITIONS]".Length && splittedText[j].Substring(0, "[TRANSITIONS]".Length) == "[TRANSITIONS]")
			{
					transitTextLine = j;
			}
			else if(splittedText[j].Length >= "[NOTES]".Length && splittedText[j].Substring(0, "[NOTES]".Length) == "[NOTES]")
			{
					notesTextLine = j;
			}
			else if(splittedText[j].Length >= "[END]".Length && splittedText[j].Substring(0, "[END]".Length) == "[END]")
			{
					endLine = j;
			}
		}
		totalTransits = notesTextLine - transitTextLine - 1;
		totalNotes = endLine - notesTextLine - 1;
		transits = new Transition[totalTransits];
		notes = new Note[totalNotes];
		
		graHintTimings = new List<int>();
		for(int i = 0; i < totalTransits; i++)
		{
			// Each transition line is tab-separated as start and length in ms. Its hint fires 500
			// ms before the start.
			string[] detailedText = splittedText[transitTextLine + 1 + i].Split('\t');
			transits[i] = new Transition(int.Parse(detailedText[0]), int.Parse(detailedText[1]));
			graHintTimings.Add(int.Parse(detailedText[0]) - 500);
		}
		
		hintTimings = new List<int>();
		for(int i = 0; i < 3; i++)
		{
			centerHintTimings[i] = new List<int>();
		}
		// simulStart and prevStart track the run of notes sharing a start time. prevClickStart
		// keeps the last center note time per knob, with -1 meaning none yet.
		int simulStart = -1, prevStart = -1;
		int[] prevClickStart = new int[] { -1, -1, -1 };
		for(int i = 0; i < totalNotes; i++)
		{
			// Fields are start ms, knob (0..2), type code, angle and hold length. The code's first
			// character picks S, C or D, and any other character falls back to type 0. A third
			// character of H makes the note a hold.
			string[] detailedText = splittedText[notesTextLine + 1 + i].Split('\t');
			string theType = detailedText[2].Substring(0,1);
			int realType = 0;
			if(theType == "S")
			{
					realType = 0;
			}
			else if(theType == "C")
			{
					realType = 1;
			}
			else if(theType == "D")
			{
					realType = 2;
			}
			notes[i] = new Note(int.Parse(detailedText[0]), int.Parse(detailedText[1]), int.Parse(detailedText[3]), realType, detailedText[2].Substring(2,1) == "H" ? int.Parse(detailedText[4]) : 0);
			hintTimings.Add(int.Parse(detailedText[0]));
			// The hint list uses field 4 even when the type code is not a hold, so such a line
			// still adds an end-time tap sound.
			if(int.Parse(detailedText[4]) > 0)
			{
				hintTimings.Add(int.Parse(detailedText[0]) + int.Parse(detailedText[4]));
			}
			// When a new start time begins, the finished run is marked simul if it had at least
			// two notes. Example: starts 1000, 1000, 1500 mark notes 0 and 1 when note 2 is read.
			if(int.Parse(detailedText[0]) != prevStart)
			{
				if(i - simulStart > 1 && simulStart != -1)
				{
					for(int j = simulStart; j < i; j++)
					{
						notes[j].simul = true;
					}
				}
				prevStart = int.Parse(detailedText[0]);
				simulStart = i;
			}
			if(realType == 1)
			{
				// A center hint is queued 1000 ms early only when the previous center note on that
				// knob was at least 1500 ms before. Example: center notes on knob 1 at 2000, 3000
				// and 5000 give hints at 1000 and 4000.
				if(int.Parse(detailedText[0]) - prevClickStart[int.Parse(detailedText[1])] >= 1500 || prevClickStart[int.Parse(detailedText[1])] == -1)
				{
					centerHintTimings[int.Parse(detailedText[1])].Add(int.Parse(detailedText[0]) - 1000);
				}
				prevClickStart[int.Parse(detailedText[1])] = int.Parse(detailedText[0]);
			}
		}
		// The last run never meets a new start time in the loop, so it is closed here. simulStart
		// below totalNotes-1 means the run holds at least two notes.
		if(simulStart < totalNotes - 1)
		{
			for(int i = simulStart; i < totalNotes; i++)
			{
				notes[i].simul = true;
			}
		}
		// After sorting, entries within 2 ms of the previous kept entry are removed, so
		// near-simultaneous notes sound once. Example: 1000, 1001, 1003 keeps 1000 and 1003,
		// because 1003 is compared with 1000 after 1001 is removed.
		hintTimings.Sort();
		for(int i = 0; i < hintTimings.Count; )
		{
			if(i > 0)
			{
				if(hintTimings[i] - hintTimings[i-1] <= 2)
				{
					hintTimings.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
			else
			{
				i++;
			}
		}
		hintCursor = 0;
		graHintCursor = 0;
		for(int i = 0; i < 3; i++)
		{
			centerHintTimings[i].Sort();
			centerHintCursor[i] = 0;
		}
		
		// A pool-size simulation and score total in one pass. Each pool list keeps the release
		// times of objects still alive; entries released before this note's start-1200 are
		// dropped, then this note's release is added. The list's peak length becomes the pool
		// size. totalAchts weights side and drag clicks at 100, side and drag holds at 200, center
		// clicks at 200 and center holds at 400.
		totalAchts = 0;
		for(int i = 0; i < totalNotes; i++)
		{
			int j = 0;
			switch(notes[i].type)
			{
				case 0:
					if(notes[i].holdLength == 0)
					{
						totalAchts += 100;
						while(j < toS_clickPool.Count)
						{
							// Example: side clicks at 1000 and 2000 leave releases 1600 and 2600
							// alive, so the size is 2. A click at 3000 drops 1600 (below 1800), so
							// the size stays 2.
							if(toS_clickPool[j] < notes[i].startTime - 1200)
							{
								toS_clickPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						toS_clickPool.Add(notes[i].startTime + 600);
						if(s_clickPoolSize < toS_clickPool.Count)
						{
							s_clickPoolSize = toS_clickPool.Count;
						}
					}
					else
					{
						totalAchts += 200;
						while(j < toS_holdPool.Count)
						{
							if(toS_holdPool[j] < notes[i].startTime - 1200)
							{
								toS_holdPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						// Hold objects count as alive until start plus the longer of holdLength
						// and 400, plus 200.
						toS_holdPool.Add(notes[i].startTime + (notes[i].holdLength < 400 ? 400 : notes[i].holdLength) + 200);
						if(s_holdPoolSize < toS_holdPool.Count)
						{
							s_holdPoolSize = toS_holdPool.Count;
						}
					}
					break;
				case 1:
					if(notes[i].holdLength == 0)
					{
						totalAchts += 200;
						while(j < toC_clickPool.Count)
						{
							if(toC_clickPool[j] < notes[i].startTime - 1200)
							{
								toC_clickPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						toC_clickPool.Add(notes[i].startTime + 600);
						if(c_clickPoolSize < toC_clickPool.Count)
						{
							c_clickPoolSize = toC_clickPool.Count;
						}
					}
					else
					{
						totalAchts += 400;
						while(j < toC_holdPool.Count)
						{
							if(toC_holdPool[j] < notes[i].startTime - 1200)
							{
								toC_holdPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						toC_holdPool.Add(notes[i].startTime + (notes[i].holdLength < 400 ? 400 : notes[i].holdLength) + 200);
						if(c_holdPoolSize < toC_holdPool.Count)
						{
							c_holdPoolSize = toC_holdPool.Count;
						}
					}
					break;
				case 2:
					if(notes[i].holdLength == 0)
					{
						totalAchts += 100;
						while(j < toDragPool.Count)
						{
							if(toDragPool[j] < notes[i].startTime - 1200)
							{
								toDragPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						toDragPool.Add(notes[i].startTime + 600);
						if(dragPoolSize < toDragPool.Count)
						{
							dragPoolSize = toDragPool.Count;
						}
					}
					else
					{
						totalAchts += 200;
						while(j < toD_holdPool.Count)
						{
							if(toD_holdPool[j] < notes[i].startTime - 1200)
							{
								toD_holdPool.RemoveAt(j);
							}
							else
							{
								j++;
							}
						}
						toD_holdPool.Add(notes[i].startTime + (notes[i].holdLength < 400 ? 400 : notes[i].holdLength) + 200);
						if(d_holdPoolSize < toD_holdPool.Count)
						{
							d_holdPoolSize = toD_holdPool.Count;
						}
					}
					break;
			}
			j = 0;
			// Hint sectors exist only for side and drag notes. They are taken 500 ms before the
			// start, hence the smaller 700 ms look-back.
			if(notes[i].type != 1)
			{
				while(j < toHintSectorPool.Count)
				{
					if(toHintSectorPool[j] < notes[i].startTime - 700)
					{
						toHintSectorPool.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
				toHintSectorPool.Add(notes[i].startTime + 600);
				if(hintSectorPoolSize < toHintSectorPool.Count)
				{
					hintSectorPoolSize = toHintSectorPool.Count;
				}
			
			}
			j = 0;
			// Center effects are assumed alive 600 ms past the note's end, and side and drag
			// effects 800 ms past it.
			if(notes[i].type == 1)
			{
				while(j < toC_judgeEffectPool.Count)
				{
					if(toC_judgeEffectPool[j] < notes[i].startTime - 600)
					{
						toC_judgeEffectPool.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
				toC_judgeEffectPool.Add(notes[i].startTime + notes[i].holdLength + 600);
				if(c_judgeEffectPoolSize < toC_judgeEffectPool.Count)
				{
					c_judgeEffectPoolSize = toC_judgeEffectPool.Count;
				}
			}
			else
			{
				while(j < toS_judgeEffectPool.Count)
				{
					if(toS_judgeEffectPool[j] < notes[i].startTime - 600)
					{
						toS_judgeEffectPool.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
				toS_judgeEffectPool.Add(notes[i].startTime + notes[i].holdLength + 800);
				if(s_judgeEffectPoolSize < toS_judgeEffectPool.Count)
				{
					s_judgeEffectPoolSize = toS_judgeEffectPool.Count;
				}
			}
		}

		for(int i = 0; i < 4; i++)
		{
			for(int j = 0; j < 12; j++)
			{
				s_judgeSprite[i, j] = Resources.Load<Sprite>("Judge Effects/Side/" + (i+1).ToString() + "/a (" + (j+1).ToString() + ")");
			}
			for(int j = 0; j < 7; j++)
			{
				c_judgeSprite[i, j] = Resources.Load<Sprite>("Judge Effects/Center/" + (i+1).ToString() + "/a (" + (j+1).ToString() + ")");
			}
		}
		
		// Hands the note count and weighted total to Session before play so scoring can scale
		// against them.
		Session.GameInit(totalNotes, totalAchts);
		for(int i = 0; i < 3; i++)
		{
			knobPos[i] = knobPosNormal[i];
			// The middle knob starts at alpha 0 and becomes visible only during the gravitas
			// layout.
			knob[i].MoveToAndChangeAlpha(knobPosNormal[i], centerHints[i], i == 1 ? 0 : 1);
		}
		
		// Every pool is filled with inactive clones. Note pools also get a NoteController, which
		// Update configures on spawn.
		hintSectorPool = new GameObject[hintSectorPoolSize];
		for(int i = 0; i < hintSectorPoolSize; i++)
		{
			hintSectorPool[i] = Instantiate(hintSector);
			hintSectorPool[i].SetActive(false);
		}
		s_judgeEffectPool = new GameObject[s_judgeEffectPoolSize];
		for(int i = 0; i < s_judgeEffectPoolSize; i++)
		{
			s_judgeEffectPool[i] = Instantiate(s_judgeEffect);
			s_judgeEffectPool[i].SetActive(false);
		}
		c_judgeEffectPool = new GameObject[c_judgeEffectPoolSize];
		for(int i = 0; i < c_judgeEffectPoolSize; i++)
		{
			c_judgeEffectPool[i] = Instantiate(c_judgeEffect);
			c_judgeEffectPool[i].SetActive(false);
		}
		s_clickPool = new GameObject[s_clickPoolSize];
		for(int i = 0; i < s_clickPoolSize; i++)
		{
			s_clickPool[i] = Instantiate(s_click);
			s_clickPool[i].AddComponent<NoteController>();
			s_clickPool[i].SetActive(false);
		}
		c_clickPool = new GameObject[c_clickPoolSize];
		for(int i = 0; i < c_clickPoolSize; i++)
		{
			c_clickPool[i] = Instantiate(c_click);
			c_clickPool[i].AddComponent<NoteController>();
			c_clickPool[i].SetActive(false);
		}
		dragPool = new GameObject[dragPoolSize];
		for(int i = 0; i < dragPoolSize; i++)
		{
			dragPool[i] = Instantiate(drag);
			dragPool[i].AddComponent<NoteController>();
			dragPool[i].SetActive(false);
		}
		s_holdPool = new GameObject[s_holdPoolSize];
		for(int i = 0; i < s_holdPoolSize; i++)
		{
			s_holdPool[i] = Instantiate(s_hold);
			s_holdPool[i].AddComponent<NoteController>();
			s_holdPool[i].SetActive(false);
		}
		c_holdPool = new GameObject[c_holdPoolSize];
		for(int i = 0; i < c_holdPoolSize; i++)
		{
			c_holdPool[i] = Instantiate(c_hold);
			c_holdPool[i].AddComponent<NoteController>();
			c_holdPool[i].SetActive(false);
		}
		d_holdPool = new GameObject[d_holdPoolSize];
		for(int i = 0; i < d_holdPoolSize; i++)
		{
			d_holdPool[i] = Instantiate(d_hold);
			d_holdPool[i].AddComponent<NoteController>();
			d_holdPool[i].SetActive(false);
		}
		
		// The -9999 times keep every note unspawned until GameLoop syncs the clock.
		gameStatus = 0;
		headCursor = -1;
		tailCursor = 0;
		returnedTime = -9999;
		trackTime = -9999;
		floatTime = -9999;
		ctrlGauge.SetValue(10000);
		oldVibrateCount = -1;
		oldVibrateStage = -1;
		vibrateData = DataManager.ShowDataAt(Session.selected).vibrate;
		topLeft.color = Color.white;
		bottomRight.color = Color.white;
		// The entry gate is found by its clone name, and GameLoop polls for the same name to know
		// when it is gone.
		GameObject.Find("Game Gate(Clone)").GetComponent<GameGateController>().StartState(2);
		StartCoroutine(GameLoop());
	}
	
	void Update()
	{
		if(gameStatus == 1) // playing
		{
			if(track.isPlaying)
			{
				// The clock advances by frame time between audio updates. It snaps to the audio
				// position only when it falls more than 30 ms behind, and is never pulled back
				// when ahead. Samples become ms by dividing by 44.1: 441000 samples give 10000 ms,
				// and a floatTime of 9960 (40 behind) snaps to 10000.
				floatTime += Time.deltaTime * 1000.0f;
				if(floatTime - track.timeSamples/44.1f < -30.0f)
					floatTime = track.timeSamples/44.1f;
			}
			else
			{
				gameStatus = 6; // finished
			}
			// Latency shifts judged time only; hints below add it back to use raw audio time.
			trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
			
			if(Session.tapSound > 0)
			{
				bool hintFound = false;
				// Several timings passed in one frame still restart the tap sound once.
				while(hintCursor < hintTimings.Count && trackTime + Session.latency >= hintTimings[hintCursor])
				{
					hintFound = true;
					hintCursor++;
				}
				if(hintFound)
				{
					hintSfxSource.Stop();
					hintSfxSource.time = 0;
					hintSfxSource.Play();
				}
			}
			for(int i = 0; i < 3; i++)
			{
				bool startAnim = false;
				// Each knob's center hint animation starts at most once per frame, however many
				// timings were passed.
				while(centerHintCursor[i] < centerHintTimings[i].Count && trackTime >= centerHintTimings[i][centerHintCursor[i]])
				{
					centerHintCursor[i]++;
					startAnim = true;
				}
				if(startAnim)
				{
					centerHints[i].StartAnimation(i);
				}
			}
			bool graHintStart = false;
			while(graHintCursor < graHintTimings.Count && trackTime >= graHintTimings[graHintCursor])
			{
				graHintStart = true;
				graHintCursor++;
			}
			if(graHintStart)
			{
				foreach(GraHintController g in graHints)
				{
					g.StartAnimation();
				} 
			}
			// Finds the first transition not yet finished. Even-indexed transitions move knobs
			// from normal to gravitas and odd ones move them back, so the parity of a pending
			// transition tells which layout holds before it.
			bool doneTransit = false;
			for(int i = 0; i < totalTransits && !doneTransit; i++)
			{
				if(trackTime < transits[i].startTime)
				{
					// Before pending transition i, an even i means normal and an odd i means
					// gravitas. Knobs are only moved when graState changes.
					if(i % 2 == 0 && graState != 0)
					{
						graState = 0;
						for(int j = 0; j < 3; j++)
						{
							knobPos[j] = knobPosNormal[j];
							knob[j].MoveToAndChangeAlpha(knobPos[j], centerHints[j], j == 1 ? 0 : 1);
						}
					}
					else if(i % 2 == 1 && graState != 2)
					{
						graState = 2;
						for(int j = 0; j < 3; j++)
						{
							knobPos[j] = knobPosGravitas[j];
							knob[j].MoveToAndChangeAlpha(knobPos[j], centerHints[j], 1);
						}
					}
					doneTransit = true;
				}
				else if(trackTime >= transits[i].startTime && trackTime < transits[i].startTime + transits[i].length)
				{
					// Example: a transition starting at 10000 with length 1000 at trackTime 10250
					// gives progress 0.25. Knobs sit 25% of the way, and the middle knob has alpha
					// 0.25 (0.75 on the way back).
					float changeProgress = (float)(trackTime - transits[i].startTime) / (float)transits[i].length;
					if(i % 2 == 0)
					{
						graState = 1;
						for(int j = 0; j < 3; j++)
						{
							knobPos[j] = Vector3.Lerp(knobPosNormal[j], knobPosGravitas[j], changeProgress);
							knob[j].MoveToAndChangeAlpha(knobPos[j], centerHints[j], j == 1 ? changeProgress : 1);
						}
					}
					else
					{
						graState = 3;
						for(int j = 0; j < 3; j++)
						{
							knobPos[j] = Vector3.Lerp(knobPosGravitas[j], knobPosNormal[j], changeProgress);
							knob[j].MoveToAndChangeAlpha(knobPos[j], centerHints[j], j == 1 ? 1-changeProgress : 1);
						}
					}
					doneTransit = true;
				}
			}
			// Once every transition has ended, the knobs are put back at normal positions every
			// frame.
			if(!doneTransit)
			{
				for(int j = 0; j < 3; j++)
				{
					knobPos[j] = knobPosNormal[j];
					knob[j].MoveToAndChangeAlpha(knobPos[j], centerHints[j], j == 1 ? 0 : 1);
				}
				graState = 0;
			}
			
			// vibrate
			int currentStage = oldVibrateStage;
			// Advances to the last vibration stage whose start is not after trackTime; the stage
			// only moves forward.
			while(currentStage < vibrateData.Length-1 && trackTime >= vibrateData[currentStage+1].start)
			{
				currentStage++;
			}
			if(currentStage >= 0 && currentStage < vibrateData.Length-1) // == -1 if before first stage, == Length-1 if last stage
			{
				// Counts beats since the stage start, and vibrates on each new beat or stage.
				// Example: bpm 120, stage start 4000 and trackTime 5600 give floor(1600*120/60000)
				// = 3.
				int currentCount = Mathf.FloorToInt((trackTime - vibrateData[currentStage].start) * vibrateData[currentStage].bpm / 60000.0f);
				if(currentCount != oldVibrateCount || currentStage != oldVibrateStage)
				{
					bgControl.Vibrate();
				}
				oldVibrateCount = currentCount;
			}
			oldVibrateStage = currentStage;
			
			// Notes spawn 1000 ms before their start, in array order. When a pool is exhausted,
			// prefab stays null: the note is still judged but not drawn.
			while(headCursor < totalNotes-1 && trackTime >= notes[headCursor+1].startTime - 1000)
			{
				headCursor++;
				switch(notes[headCursor].type)
				{
					case 0:
						if(notes[headCursor].holdLength == 0)
						{
							notes[headCursor].prefab = AcquireFromPool(s_clickPool);
							if(notes[headCursor].prefab != null)
								notes[headCursor].prefab.transform.Find("sclick").GetComponent<SpriteRenderer>().sprite = s_clickSprite[notes[headCursor].knob];
						}
						else
						{
							notes[headCursor].prefab = AcquireFromPool(s_holdPool);
							if(notes[headCursor].prefab != null)
								notes[headCursor].prefab.transform.Find("sclick").Find("sclick").GetComponent<SpriteRenderer>().sprite = s_clickSprite[notes[headCursor].knob];
						}
						break;
					case 1:
						if(notes[headCursor].holdLength == 0)
						{
							notes[headCursor].prefab = AcquireFromPool(c_clickPool);
						}
						else
						{
							notes[headCursor].prefab = AcquireFromPool(c_holdPool);
							if(notes[headCursor].prefab != null)
								notes[headCursor].prefab.transform.Find("choldbase").GetComponentInChildren<SpriteRenderer>().sprite = c_baseSprite[notes[headCursor].knob];
						}
						break;
					case 2:
						if(notes[headCursor].holdLength == 0)
						{
							notes[headCursor].prefab = AcquireFromPool(dragPool);
							if(notes[headCursor].prefab != null)
								notes[headCursor].prefab.transform.Find("drag").gameObject.GetComponent<SpriteRenderer>().sprite = dragSprite[notes[headCursor].knob];
						}
						else
						{
							notes[headCursor].prefab = AcquireFromPool(d_holdPool);
							if(notes[headCursor].prefab != null)
								notes[headCursor].prefab.transform.Find("drag").Find("drag").GetComponent<SpriteRenderer>().sprite = dragSprite[notes[headCursor].knob];
						}
						break;
				}
				// Spawned notes become judgeable (status 0) even without a visible object.
				notes[headCursor].status = 0;
				if(notes[headCursor].prefab != null)
				{
					if(notes[headCursor].type == 0) 
					{
						notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = notes[headCursor].simul ? s_simulSprite : null;
					}
					else if(notes[headCursor].type == 1) 
					{
						notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = notes[headCursor].simul ? c_simulSprite : null;
					}
					else if(notes[headCursor].type == 2) 
					{
						notes[headCursor].prefab.transform.Find("simul").GetComponent<SpriteRenderer>().sprite = notes[headCursor].simul ? d_simulSprite : null;
					}
						
					// The note controller gets the note's index and shared Note object, so it
					// reads live status and hold changes.
					notes[headCursor].prefab.GetComponent<NoteController>().UpdateNote(headCursor, notes[headCursor]);
					notes[headCursor].prefab.GetComponent<NoteController>().shouldRender = true;
				}
			}
			for(int i = tailCursor; i <= headCursor; i++)
			{
				// In auto mode every note is hit exactly at its start with grade 6. Side and drag
				// notes rotate their knob first. Holds switch to status 1 and finish in the
				// status-1 branch at their end.
				if(notes[i].status == 0 && trackTime >= notes[i].startTime && Session.gameMode == 2) // Auto touching
				{
					if(notes[i].type != 1)
					{
						knob[notes[i].knob].HardRotate(notes[i].angle);
					}
					if(notes[i].holdLength > 0)
					{
						notes[i].holdTime = notes[i].startTime;
						notes[i].status = 1;
						notes[i].headJudge = 6;
					}
					else
					{
						if(notes[i].prefab != null)
						{
							notes[i].prefab.GetComponent<NoteController>().shouldRender = false;
							notes[i].prefab.SetActive(false);
						}
						notes[i].prefab = null;
						notes[i].status = 2;
						StartJudgeEffect(notes[i], 6);
						// tailCursor skips every leading finished note, so a note finished out of
						// order is passed only when all earlier ones are done.
						while(tailCursor < totalNotes && notes[tailCursor].status == 2)
						{
							tailCursor++;
						}
						// When the next note on the same knob is a drag, the knob starts turning
						// toward its angle so it arrives by that note's start.
						int nextType = -1, nextIndex = -1;
						for(int j = i + 1; j < totalNotes && nextType == -1; j++)
						{
							if(notes[j].knob == notes[i].knob)
							{
								nextType = notes[j].type;
								nextIndex = j;
							}
						}
						if(nextType == 2)
						{
							knob[notes[i].knob].StartSmoothRotate(notes[nextIndex].angle, notes[nextIndex].startTime);
						}
					}
					if(notes[i].hintSector != null)
					{
						notes[i].hintSector.SetActive(false);
					}
					notes[i].hintSector = null;
				}
				else if(notes[i].status == 0 && trackTime >= notes[i].startTime + 400)
				{
					if(notes[i].prefab != null)
					{
						notes[i].prefab.GetComponent<NoteController>().shouldRender = false;
						notes[i].prefab.SetActive(false);
					}
					if(notes[i].hintSector != null)
					{
						notes[i].hintSector.SetActive(false);
					}
					notes[i].prefab = null;
					notes[i].hintSector = null;
					notes[i].status = 2;
					StartJudgeEffect(notes[i], 0);
					while(tailCursor < totalNotes && notes[tailCursor].status == 2)
					{
						tailCursor++;
					}
				}
				else if(notes[i].status == 0 && trackTime >= notes[i].startTime - 500)
				{
					// Side and drag notes get a hint sector from 500 ms before the start. Its
					// sorting order is the note index, so later notes draw above earlier ones. A
					// null result from a full pool is retried each frame.
					if(notes[i].hintSector == null && notes[i].type != 1)
					{
						notes[i].hintSector = AcquireFromPool(hintSectorPool);
						if(notes[i].hintSector != null)
						{
							notes[i].hintSector.GetComponentInChildren<SpriteRenderer>().sortingOrder = i;
							notes[i].hintSector.transform.localScale = Vector3.zero;
						}
					}
				}
				else if(notes[i].status == 1 && trackTime >= notes[i].startTime + notes[i].holdLength)
				{
					if(notes[i].prefab != null)
					{
						notes[i].prefab.GetComponent<NoteController>().shouldRender = false;
						notes[i].prefab.SetActive(false);
					}
					notes[i].prefab = null;
					notes[i].status = 2;
					for(int j = 0; j < 16; j++)
					{
						if(holdingNote[j] == i)
						{
							holdingNote[j] = -1;
						}
					}
					StartJudgeEffect(notes[i], notes[i].headJudge);
					while(tailCursor < totalNotes && notes[tailCursor].status == 2)
					{
						tailCursor++;
					}
					int nextType = -1, nextIndex = -1;
						for(int j = i + 1; j < totalNotes && nextType == -1; j++)
						{
							if(notes[j].knob == notes[i].knob)
							{
								nextType = notes[j].type;
								nextIndex = j;
							}
						}
						if(nextType == 2)
						{
							knob[notes[i].knob].StartSmoothRotate(notes[nextIndex].angle, notes[nextIndex].startTime);
						}
				}
			}
		}
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape pauses only during play; GameLoop resumes when gameStatus becomes 5.
			if(gameStatus == 1)
			{
				GetComponent<AudioSource>().PlayOneShot(buttonSfx);
				track.Pause();
				topLeft.color = Color.white;
				bottomRight.color = Color.white;
				gameStatus = 2;
				pause.sprite = pause2Spr;
				Instantiate(pausePopup);
			}
		}
		else if(CrossPlatformInput.touchCount > 0 && gameStatus == 1)
		{
			for(int i = 0; i < 16; i++)
			{
				// All 16 slots are scanned, and a negative phase marks an unused slot.
				if(CrossPlatformInput.touches[i].phase >= 0)
				{
					Vector3 pos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[i].position);
					if(CrossPlatformInput.TouchDown(i)) // touch down
					{
						if(gameStatus == 1)
						{
							// Only the first touch can hit the pause button area.
							if(i == 0 && CrossPlatformInput.Within2D(pos.x, pos.y, -4.0f, 2.4f, -3.4f, 1.8f))
							{
								GetComponent<AudioSource>().PlayOneShot(buttonSfx);
								track.Pause();
								topLeft.color = Color.white;
								bottomRight.color = Color.white;
								gameStatus = 2;
								pause.sprite = pause2Spr;
								Instantiate(pausePopup);
							}
							else if(Session.gameMode != 2) // not auto mode
							{
								SetKnobRotationByFinger(pos);
								bool noteFound = false;
								// One touch judges at most one note: the earliest status-0 note it
								// can reach. The scan stops at the first note more than 400 ms
								// away, so a tap cannot reach further ahead.
								for(int j = tailCursor; j <= headCursor && !noteFound; j++)
								{
									if(trackTime < notes[j].startTime - 400)
									{
										noteFound = true;
									}
									else if(notes[j].status == 0 && judgeable(pos, notes[j]))
									{
										noteFound = true;
										int currentTiming = trackTime - notes[j].startTime;
										if(notes[j].holdLength > 0)
										{
											// Windows are symmetric in ms: ±34 gives 6, ±50 gives
											// 5, ±67 gives 4, ±134 gives 3 and ±267 gives 2. A
											// hold head outside ±267 ends the hold at once with
											// grade 1. Example: a hold pressed 60 ms early gets
											// headJudge 4.
											if(currentTiming >= -34 && currentTiming <= 34)
											{
												notes[j].headJudge = 6;
											}
											else if(currentTiming >= -50 && currentTiming <= 50)
											{
												notes[j].headJudge = 5;
											}
											else if(currentTiming >= -67 && currentTiming <= 67)
											{
												notes[j].headJudge = 4;
											}
											else if(currentTiming >= -134 && currentTiming <= 134)
											{
												notes[j].headJudge = 3;
											}
											else if(currentTiming >= -267 && currentTiming <= 267)
											{
												notes[j].headJudge = 2;
											}
											else
											{
												if(notes[j].prefab != null)
												{
													notes[j].prefab.GetComponent<NoteController>().shouldRender = false;
													notes[j].prefab.SetActive(false);
												}
												notes[j].prefab = null;
												notes[j].status = 2;
												StartJudgeEffect(notes[j], 1);
												while(tailCursor < totalNotes && notes[tailCursor].status == 2)
												{
													tailCursor++;
												}
											}
											if(notes[j].hintSector != null)
											{
												notes[j].hintSector.SetActive(false);
											}
											notes[j].hintSector = null;
											// Only holds whose head graded above 1 start being
											// held, tied to this touch slot.
											if(notes[j].headJudge > 1)
											{
												notes[j].holdTime = trackTime;
												notes[j].status = 1;
												holdingNote[i] = j;
											}
										}
										else
										{
											if(notes[j].prefab != null)
											{
												notes[j].prefab.GetComponent<NoteController>().shouldRender = false;
												notes[j].prefab.SetActive(false);
											}
											if(notes[j].hintSector != null)
											{
												notes[j].hintSector.SetActive(false);
											}
											notes[j].prefab = null;
											notes[j].hintSector = null;
											notes[j].status = 2;
											// Clicks use the same windows as hold heads. Example:
											// a tap 120 ms late gives 3, and one 300 ms off gives
											// 1.
											if(currentTiming >= -34 && currentTiming <= 34)
											{
												StartJudgeEffect(notes[j], 6);
											}
											else if(currentTiming >= -50 && currentTiming <= 50)
											{
												StartJudgeEffect(notes[j], 5);
											}
											else if(currentTiming >= -67 && currentTiming <= 67)
											{
												StartJudgeEffect(notes[j], 4);
											}
											else if(currentTiming >= -134 && currentTiming <= 134)
											{
												StartJudgeEffect(notes[j], 3);
											}
											else if(currentTiming >= -267 && currentTiming <= 267)
											{
												StartJudgeEffect(notes[j], 2);
											}
											else
											{
												StartJudgeEffect(notes[j], 1);
											}
											while(tailCursor < totalNotes && notes[tailCursor].status == 2)
											{
												tailCursor++;
											}
										}
									}
								}
							}
						}
					}
					else if(CrossPlatformInput.TouchHeld(i) && Session.gameMode != 2) // touch held
					{
						SetKnobRotationByFinger(pos);
						if(holdingNote[i] == -1)
						{
							bool noteFound = false;
							for(int j = tailCursor; j <= headCursor && !noteFound; j++)
							{
								if(trackTime < notes[j].startTime)
								{
									noteFound = true;
								}
								else if(notes[j].type == 2 && notes[j].status == 0 && judgeable(pos, notes[j]))
								{
									noteFound = true;
									int currentTiming = trackTime - notes[j].startTime;
									if(notes[j].holdLength > 0)
									{
										if(currentTiming <= 67)
										{
											notes[j].headJudge = 6;
										}
										else if(currentTiming <= 100)
										{
											notes[j].headJudge = 5;
										}
										else if(currentTiming <= 134)
										{
											notes[j].headJudge = 4;
										}
										else if(currentTiming <= 267)
										{
											notes[j].headJudge = 3;
										}
										else
										{
											notes[j].headJudge = 2;
										}
										if(notes[j].hintSector != null)
										{
											notes[j].hintSector.SetActive(false);
										}
										notes[j].hintSector = null;
										notes[j].holdTime = trackTime;
										notes[j].status = 1;
										holdingNote[i] = j;
									}
									else
									{
										if(notes[j].prefab != null)
										{
											notes[j].prefab.GetComponent<NoteController>().shouldRender = false;
											notes[j].prefab.SetActive(false);
										}
										if(notes[j].hintSector != null)
										{
											notes[j].hintSector.SetActive(false);
										}
										notes[j].prefab = null;
										notes[j].hintSector = null;
										notes[j].status = 2;
										if(currentTiming <= 67)
										{
											StartJudgeEffect(notes[j], 6);
										}
										else if(currentTiming <= 100)
										{
											StartJudgeEffect(notes[j], 5);
										}
										else if(currentTiming <= 134)
										{
											StartJudgeEffect(notes[j], 4);
										}
										else if(currentTiming <= 267)
										{
											StartJudgeEffect(notes[j], 3);
										}
										else
										{
											StartJudgeEffect(notes[j], 2);
										}
										while(tailCursor < totalNotes && notes[tailCursor].status == 2)
										{
											tailCursor++;
										}
									}
								}
							}
						}
						else if(!judgeable(pos, notes[holdingNote[i]]))
						{
							int releaseTiming = trackTime - notes[holdingNote[i]].startTime - notes[holdingNote[i]].holdLength;
							if(notes[holdingNote[i]].prefab != null)
							{
								notes[holdingNote[i]].prefab.GetComponent<NoteController>().shouldRender = false;
								notes[holdingNote[i]].prefab.SetActive(false);
							}
							notes[holdingNote[i]].prefab = null;
							notes[holdingNote[i]].status = 2;
							if(releaseTiming >= -34) // 1/60 * 2 (=33.33ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge);
							}
							else if(releaseTiming >= -50) // 1/60 * 3 (=50ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 5 ? notes[holdingNote[i]].headJudge : 5);
							}
							else if(releaseTiming >= -67) // 1/60 * 4 (=66.67ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 4 ? notes[holdingNote[i]].headJudge : 4);
							}
							else if(releaseTiming >= -134) // 1/60 * 8 (=133.33ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 3 ? notes[holdingNote[i]].headJudge : 3);
							}
							else
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 2 ? notes[holdingNote[i]].headJudge : 2);
							}
							while(tailCursor < totalNotes && notes[tailCursor].status == 2)
							{
								tailCursor++;
							}
							holdingNote[i] = -1;
						}
					}
					if(CrossPlatformInput.TouchUp(i)) // touch up
					{
						// Lifting the finger grades a held note exactly as leaving its area does
						// above.
						if(holdingNote[i] != -1 && Session.gameMode != 2)
						{
							int releaseTiming = trackTime - notes[holdingNote[i]].startTime - notes[holdingNote[i]].holdLength;
							if(notes[holdingNote[i]].prefab != null)
							{
								notes[holdingNote[i]].prefab.GetComponent<NoteController>().shouldRender = false;
								notes[holdingNote[i]].prefab.SetActive(false);
							}
							notes[holdingNote[i]].prefab = null;
							notes[holdingNote[i]].status = 2;
							if(releaseTiming >= -34) // 1/60 * 2 (=33.33ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge);
							}
							else if(releaseTiming >= -50) // 1/60 * 3 (=50ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 5 ? notes[holdingNote[i]].headJudge : 5);
							}
							else if(releaseTiming >= -67) // 1/60 * 4 (=66.67ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 4 ? notes[holdingNote[i]].headJudge : 4);
							}
							else if(releaseTiming >= -134) // 1/60 * 8 (=133.33ms)
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 3 ? notes[holdingNote[i]].headJudge : 3);
							}
							else
							{
								StartJudgeEffect(notes[holdingNote[i]], notes[holdingNote[i]].headJudge < 2 ? notes[holdingNote[i]].headJudge : 2);
							}
							while(tailCursor < totalNotes && notes[tailCursor].status == 2)
							{
								tailCursor++;
							}
							holdingNote[i] = -1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Center notes accept any point within 1.18 of the knob center. Side and drag notes need the
	/// point within 1.8, and an angle near the note's angle. Drag clicks allow 36°; side notes and
	/// drag holds allow 66°.
	/// </summary>
	public bool judgeable(Vector3 pos, Note note)
	{
		float distX = pos.x - knobPos[note.knob].x;
		float distY = pos.y - knobPos[note.knob].y;
		float distance = Mathf.Sqrt(distX * distX + distY * distY);
		if(note.type == 1) // center
		{
			return distance < 1.18f;
		}
		else
		{
			if(distance >= 1.8f) // outside of the knob
			{
				return false;
			}
			else
			{
				// Angles are measured clockwise from straight up. A finger right of the center
				// gives 90, and one below it gives 180.
				float fingerAngle = 90.0f - Mathf.Rad2Deg * Mathf.Atan2(distY, distX);
				if(fingerAngle < 0)
				{
					fingerAngle += 360.0f;
				}
				// The difference is wrapped to 0..180. Example: a note at 350 and a finger at 10
				// give 340, which becomes 20.
				float compareAngle = Mathf.Abs(fingerAngle-note.angle); // largest possible: 180
				if(compareAngle > 180)
				{
					compareAngle = 360.0f - compareAngle;
				}
				if(note.type == 2 && note.holdLength == 0)
				{
					return compareAngle < 36.0f;
				}
				else if(note.type == 0 || (note.type == 2 && note.holdLength > 0))
				{
					return compareAngle < 66.0f;
				}
				return false;
			}
		}
	}
	
	/// <summary>
	/// Every knob whose 1.8-unit circle contains the point turns to face it, using the same
	/// clockwise-from-up angle as judgeable.
	/// </summary>
	public void SetKnobRotationByFinger(Vector3 pos)
	{
		float distX, distY, distance;
		for(int i = 0; i < 3; i++)
		{
			distX = pos.x - knobPos[i].x;
			distY = pos.y - knobPos[i].y;
			distance = Mathf.Sqrt(distX * distX + distY * distY);
			if(distance <= 1.8f) // inside
			{
				float fingerAngle = 90.0f - Mathf.Rad2Deg * Mathf.Atan2(distY, distX);
				if(fingerAngle < 0)
				{
					fingerAngle += 360.0f;
				}
				knob[i].HardRotate(fingerAngle);
			}
		}
	}
	
	/// <summary>
	/// Results are recorded only while playing, so notes finished after a pause or an end are
	/// ignored. The kind passed to Session is side click 1, side hold 2, center click 2 and center
	/// hold 4. Grade 0 (miss) shows no effect and leaves the score board unchanged.
	/// </summary>
	private void StartJudgeEffect(Note note, int judge)
	{
		if(gameStatus == 1)
		{
			Session.PushJudge((note.type == 1 ? 2 : 1) * (note.holdLength > 0 ? 2 : 1), judge);
			if(judge != 0)
			{
				GameObject effect = AcquireFromPool(note.type == 1 ? c_judgeEffectPool : s_judgeEffectPool);
				if(effect != null)
				{
					effect.GetComponent<JudgeEffectController>().Initialize(note.knob, note.angle, note.type == 1, judge);
				}
			}
			knob[note.knob].UpdateCombo(Session.combo, judge);
			if(judge > 0)
			{
				scoreboard.UpdateValue(Session.totalScore, Session.accuracy);
			}
			// In game mode 1 each result moves the control gauge. Reaching zero stops the track
			// and sets status 7, which GameLoop turns into the out-of-control ending.
			if(Session.gameMode == 1)
			{
				Session.UpdateCtrlGauge(note.type, note.holdLength > 0, graState, judge);
				ctrlGauge.SetValue(Session.ctrlGauge);
				if(Session.ctrlGauge <= 0)
				{
					gameStatus = 7; // out of control
					track.Stop();
				}
			}
		}
	}
	
	void OnApplicationFocus(bool focus)
	{
		// Losing focus pauses like Escape, but without the button sound or the pause sprite
		// change.
		if(!focus)
		{
			if(gameStatus == 1)
			{
				track.Pause();
				topLeft.color = Color.white;
				bottomRight.color = Color.white;
				gameStatus = 2;
				Instantiate(pausePopup);
			}
		}
	}
	
	/// <summary>
	/// Drives the session's phases across frames and is the only code here that starts or resumes
	/// playback and loads the next scene.
	/// </summary>
	IEnumerator GameLoop()
	{
		while(GameObject.Find("Game Gate(Clone)") != null)
		{
			yield return null;
		}
		// Thirty frames take the corner sprites from alpha 1.0 to 0.7, i.e. 1 - 30/100.
		for(int i = 0; i <= 30; i++)
		{
			Color alpha = new Color(1, 1, 1, 1-i/100.0f);
			topLeft.color = alpha;
			bottomRight.color = alpha;
			if(i < 30)
			{
				yield return null;
			}
		}
		gameStatus = 1;
		// The clock is synced from the audio position before Play, so the first playing frame does
		// not start from -9999.
		returnedTime = track.timeSamples;
		floatTime = returnedTime/44.1f;
		trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
		track.Play();
		yield return null;
		
		while(gameStatus < 6) // not finished
		{
			// On a resume request, the fade is repeated and the clock is re-synced from the paused
			// audio position before unpausing. This keeps trackTime from jumping by the paused
			// time.
			if(gameStatus == 5)
			{
				pause.sprite = pauseSpr;
				for(int i = 0; i <= 30; i++)
				{
					Color alpha = new Color(1, 1, 1, 1-i/100.0f);
					topLeft.color = alpha;
					bottomRight.color = alpha;
					if(i < 30)
					{
						yield return null;
					}
				}
				returnedTime = track.timeSamples;
				floatTime = returnedTime/44.1f;
				trackTime = Mathf.RoundToInt(floatTime) - Session.latency;
				gameStatus = 1;
				track.UnPause();
			}
			yield return null;
		}
		// play ended, present result
		if(gameStatus == 6)
		{
			// A finished play waits 31 frames before the result gate appears.
			for(int i = 0; i <= 30; i++)
			{
				yield return null;
			}
			gate = (Instantiate(gatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
			gate.SetName(DataManager.LocaleString("result"));
		}
		else if(gameStatus == 7) // out of control
		{
			gate = (Instantiate(gatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
			gate.SetName("Out of Control");
		}
		else if(gameStatus == 8) // start (retry)
		{
			gameGate = (Instantiate(gameGatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GameGateController>();
			gameGate.SetSongName(DataManager.ShowDataAt(Session.selected).songName, DataManager.ShowDataAt(Session.selected).artist);
		}
		else if(gameStatus == 9) // free play
		{
			gate = (Instantiate(gatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
			gate.SetName(DataManager.LocaleString("freemode"));
		}
		// After the gate closes, the Result scene loads. An out-of-control ending waits 121 extra
		// frames first.
		if(gameStatus == 6 || gameStatus == 7)
		{
			GetComponent<AudioSource>().PlayOneShot(endSfx);
			gate.StartState(1);
			while(!gate.shut)
			{
				yield return null;
			}
			if(gameStatus == 7) // out of control
			{
				for(int i = 0; i <= 120; i++)
				{
					yield return null;
				}
			}
			
			Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
			SceneManager.LoadSceneAsync("Result");
		}
		else if(gameStatus == 8) // restart
		{
			gameGate.StartState(1);
			while(!gameGate.shut)
			{
				yield return null;
			}
			Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
			// A retry waits about two seconds after the loading logo appears, then reloads the
			// Game scene.
			float counter = 2.0f;
			while(counter >= 0)
			{
				counter -= Time.deltaTime;
				yield return null;
			}
			SceneManager.LoadSceneAsync("Game");
		}
		else if(gameStatus == 9) // return to song select
		{
			gate.StartState(1);
			while(!gate.shut)
			{
				yield return null;
			}
			Instantiate(loadingLogo, new Vector3(3.6f, -2), Quaternion.identity);
			SceneManager.LoadSceneAsync("Songs");
		}
	}
}
