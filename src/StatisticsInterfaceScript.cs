/*
 * Shows play statistics over every song in DataManager.songData, not only the filtered list. The
 * figures are total score, average accuracy, and counts of charts per rank tier and per clear or
 * full-combo grade, each shown as count/total. Initialize computes them across all four charts of
 * every song and waits for the gate to vanish before taking input. Tapping the chart box then
 * cycles between all charts and each single chart, recomputing the figures. Back, by Escape or by
 * button, returns to the song list and reinitializes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StatisticsInterfaceScript : InteractableInterface
{
	public Text statsLabel;
	public Text chartLabel;
	public Text totalScoreLabel;
	public Text aveAccurLabel;
	public Text licenceLabel;
	public Text totalScore;
	public Text aveAccur;
	public Text s;
	public Text sp;
	public Text s2p;
	public Text s3p;
	public Text fla;
	public Text fc;
	public Text hc;
	public Text clear;

	public SongsMainScript parentScript;
	/// <summary>
	/// -1 means all charts; 0 to 3 pick one chart index.
	/// </summary>
	private int chart;

	public AudioClip switchSfx;
	public AudioClip backSfx;

	public AudioSource bgm;

	public ButtonHighlightAnimation btnHighlight;
	public Sprite backHighlight;

	public void Initialize()
	{
		// load data
		chart = -1;
		chartLabel.text = DataManager.LocaleString("all");

		int scoreSum = 0;
		int accuracySum = 0;
		int playCount = 0;
		int sCount = 0;
		int spCount = 0;
		int s2pCount = 0;
		int s3pCount = 0;
		int fl = 0;
		int fcc = 0;
		int cl = 0;
		int hcc = 0;
		for(int i = 0; i < DataManager.numSongs; i++)
		{
			for(int j = 0; j < 4; j++)
			{
				// Every record's score is summed, played or not.
				scoreSum += DataManager.songData[i].record[j].score;
				if(DataManager.songData[i].record[j].playCount > 0)
					playCount++;

				// Rank tiers are exclusive: a record counts only in the highest tier it reaches,
				// so 2120000 counts in s2p but not in sp or s.
				if(DataManager.songData[i].record[j].score >= 2150000)
					s3pCount++;
				else if(DataManager.songData[i].record[j].score >= 2100000)
					s2pCount++;
				else if(DataManager.songData[i].record[j].score >= 2000000)
					spCount++;
				else if(DataManager.songData[i].record[j].score >= 1900000)
					sCount++;

				// Clear and full-combo grades overlap: a grade of 2 counts both in its own tally
				// and in the lower one.
				if(DataManager.songData[i].record[j].clear == 2)
					hcc++;
				if(DataManager.songData[i].record[j].clear >= 1)
					cl++;

				if(DataManager.songData[i].record[j].fullCombo == 2)
					fl++;
				if(DataManager.songData[i].record[j].fullCombo >= 1)
					fcc++;
				accuracySum += DataManager.songData[i].record[j].accuracy;
			}
		}

		// Accuracy is summed over all records but divided only by the played count; with no plays,
		// the raw sum is shown.
		if(playCount > 0)
			accuracySum /= playCount;
		// The denominator covers all charts: 10 songs give /40.
		string denominator = "/" + (DataManager.numSongs * 4).ToString();
		s.text = sCount.ToString() + denominator;
		sp.text = spCount.ToString() + denominator;
		s2p.text = s2pCount.ToString() + denominator;
		s3p.text = s3pCount.ToString() + denominator;
		fc.text = fcc.ToString() + denominator;
		fla.text = fl.ToString() + denominator;
		clear.text = cl.ToString() + denominator;
		hc.text = hcc.ToString() + denominator;

		DataManager.SetScoreText(totalScore, scoreSum);
		DataManager.SetAccuracyText(aveAccur, accuracySum);

		licenceLabel.text = DataManager.LocaleString(DataManager.isPremiere ? "premiereversion" : "freeversion");

		// Input stays off until the gate from the transition is gone.
		interactable = false;
		bgm.Play();
		StartCoroutine(WaitUntilGateDisappeared());
	}
	
	void Start()
	{
		statsLabel.text = DataManager.LocaleString("statistics");
		totalScoreLabel.text = DataManager.LocaleString("totalscore");
		aveAccurLabel.text = DataManager.LocaleString("averageaccuracy");

		// Music stays off until Initialize plays it.
		bgm.Stop();
		interactable = false;
	}
	
	void Update()
	{
		if(interactable)
		{
			if(Input.GetKeyDown (KeyCode.Escape))
			{
				btnHighlight.StartAnimation(backHighlight, 0.25f);
				StartCoroutine(TransitToSongs());
			}
			else if(CrossPlatformInput.TouchDown(0))
			{
				Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);

				// The chart toggle box steps chart through -1, 0, 1, 2, 3 and back to -1, then
				// recomputes the same figures as Initialize.
				if(CrossPlatformInput.Within2D(touchWorldPos.x, touchWorldPos.y, 2f, 1.16f, 2.8f, 1.56f))
				{
					GetComponent<AudioSource>().PlayOneShot(switchSfx);
					
					if(chart < 3)
						chart++;
					else
						chart = -1;
						
					// load score
					int scoreSum = 0;
					int accuracySum = 0;
					int playCount = 0;
					int sCount = 0;
					int spCount = 0;
					int s2pCount = 0;
					int s3pCount = 0;
					int fl = 0;
					int fcc = 0;
					int cl = 0;
					int hcc = 0;
					string denominator;
					if(chart == -1)
					{
						chartLabel.text = DataManager.LocaleString("all");
						denominator = "/" + (DataManager.numSongs * 4).ToString();
						for(int i = 0; i < DataManager.numSongs; i++)
						{
							for(int j = 0; j < 4; j++)
							{
								scoreSum += DataManager.songData[i].record[j].score;
								if(DataManager.songData[i].record[j].playCount > 0)
									playCount++;

								if(DataManager.songData[i].record[j].score >= 2150000)
									s3pCount++;
								else if(DataManager.songData[i].record[j].score >= 2100000)
									s2pCount++;
								else if(DataManager.songData[i].record[j].score >= 2000000)
									spCount++;
								else if(DataManager.songData[i].record[j].score >= 1900000)
									sCount++;

								if(DataManager.songData[i].record[j].clear == 2)
									hcc++;
								if(DataManager.songData[i].record[j].clear >= 1)
									cl++;

								if(DataManager.songData[i].record[j].fullCombo == 2)
									fl++;
								if(DataManager.songData[i].record[j].fullCombo >= 1)
									fcc++;
								accuracySum += DataManager.songData[i].record[j].accuracy;
							}
						}
					}
					else
					{
						chartLabel.text = DataManager.diffNames[chart].Substring(0, 3);
						// A single chart has one record per song, so the denominator is the song
						// count.
						denominator = "/" + DataManager.numSongs.ToString();
						for(int i = 0; i < DataManager.numSongs; i++)
						{
							scoreSum += DataManager.songData[i].record[chart].score;
							if(DataManager.songData[i].record[chart].playCount > 0)
								playCount++;

							if(DataManager.songData[i].record[chart].score >= 2150000)
								s3pCount++;
							else if(DataManager.songData[i].record[chart].score >= 2100000)
								s2pCount++;
							else if(DataManager.songData[i].record[chart].score >= 2000000)
								spCount++;
							else if(DataManager.songData[i].record[chart].score >= 1900000)
								sCount++;

							if(DataManager.songData[i].record[chart].clear == 2)
								hcc++;
							if(DataManager.songData[i].record[chart].clear >= 1)
								cl++;

							if(DataManager.songData[i].record[chart].fullCombo == 2)
								fl++;
							if(DataManager.songData[i].record[chart].fullCombo >= 1)
								fcc++;
							accuracySum += DataManager.songData[i].record[chart].accuracy;
						}
					}

					if(playCount > 0)
						accuracySum /= playCount;
					s.text = sCount.ToString() + denominator;
					sp.text = spCount.ToString() + denominator;
					s2p.text = s2pCount.ToString() + denominator;
					s3p.text = s3pCount.ToString() + denominator;
					fc.text = fcc.ToString() + denominator;
					fla.text = fl.ToString() + denominator;
					clear.text = cl.ToString() + denominator;
					hc.text = hcc.ToString() + denominator;

					DataManager.SetScoreText(totalScore, scoreSum);
					DataManager.SetAccuracyText(aveAccur, accuracySum);
				}
				else if(CrossPlatformInput.CompareLine(touchWorldPos.x, touchWorldPos.y, 3.22f, -2.40f, 3.54f, -1.76f) <= 0 &&
					touchWorldPos.x <= 4)
				{
					btnHighlight.StartAnimation(backHighlight, 0.25f);
					StartCoroutine(TransitToSongs());
				}
			}
		}
	}

	/// <summary>
	/// Stops the music, plays the back sound, starts TransitTo back to the song list, and
	/// reinitializes that list once transitState reaches 2.
	/// </summary>
	IEnumerator TransitToSongs()
	{
		bgm.Stop();
		GetComponent<AudioSource>().PlayOneShot(backSfx);
		
		StartCoroutine(TransitTo(parentScript.songsInterface, DataManager.LocaleString("freemode")));
		
		while(transitState != 2)
		{
			yield return null;
		}

		parentScript.songsInterface.Initialize();
	}

	/// <summary>
	/// Re-enables input once no Gate(Clone) object remains.
	/// </summary>
	IEnumerator WaitUntilGateDisappeared()
	{
		while(GameObject.Find("Gate(Clone)") != null)
			yield return null;
		interactable = true;
	}
}
