/*
 * Loads the song, locale, unlock and store catalogues from XML text assets in Resources at
 * startup, merges them with progress and purchase flags saved in PlayerPrefs, and exposes the
 * result through static fields. Start must finish before the other static members are used, since
 * they read the arrays and dictionaries it fills. FilterAndSort builds showSongList, the ordered
 * songData indices that ShowDataAt reads by position. ResetTempUnlocks withdraws unlocks that were
 * not saved, and ResetPurchasesIfDataLost clears purchase flags whose grants are not in effect.
 * Helper methods also format score, accuracy and price text with smaller trailing digits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;

public class DataManager : MonoBehaviour {
	#region Data classes
	/// <summary>
	/// Best results for one chart of a song. Start reads each field from PlayerPrefs under keys of
	/// the form songID_chart_suffix. FilterAndSort treats fullCombo 0 as no full combo, any value
	/// above 0 as a full combo and 2 as the top grade.
	/// </summary>
	public class ChartRecord{
		public int fullCombo;
		public int clear; //0-no, 1-normal, 2-hard
		public int score;
		public int accuracy;
		public int maxCombo;
		public int playCount;

		public ChartRecord(){
			fullCombo = 0; clear = 0; score = 0; accuracy = 0; maxCombo = 0; playCount = 0;
		}
	}

	/// <summary>
	/// One vibration entry from a song's eighth child list, parsed from its start and bpm
	/// attributes.
	/// </summary>
	public class bgVibrationData{
		public int start;
		public float bpm;

		public bgVibrationData(){
			start = 0; bpm = 0;
		}
	}

	/// <summary>
	/// One song from songlist.xml. level and record are indexed by chart in diffNames order, from 0
	/// (CALM) to 4 (DYSTOPIA). Start sets chartsUnlocked to 0, 3, 4 or 5.
	/// </summary>
	public class SongData{
		public bool unlocked;
		public bool ecsUnlocked;
		public bool dysUnlocked;
		public int chartsUnlocked;
		public string songID;
		public string songName;
		public string artist;
		public string songType;
		public string version;
		public string pack;
		public float[] bpm;
		public int[] level;
		public float[] sqTrans; //square transitions

		public ChartRecord[] record;
		public bgVibrationData[] vibrate;

		public SongData(){
			unlocked = false; ecsUnlocked = false; dysUnlocked = false; chartsUnlocked = 0;
			songID = string.Empty; songName = string.Empty; artist = string.Empty;
			songType = string.Empty; version = string.Empty; pack = string.Empty;
			// Sizes are fixed: two BPM values, five chart levels and five records. A level left at
			// 0 means the XML listed no such chart. vibrate stays null until Start sizes it.
			bpm = new float[2]; level = new int[5]; sqTrans = new float[5];
			record = new ChartRecord[5];
			for(int i=0;i<5;i++){record[i] = new ChartRecord();}
		}
	}

	public class ProductPage{
		public string pageBindID;
		public string pageName;
		public string pageDesc;

		public ProductPage(){
			pageBindID = string.Empty; pageName = string.Empty; pageDesc = string.Empty;
		}
	}

	public class ProductAdd{
		public string addType;
		public int addAmount;

		public ProductAdd(){
			addType = string.Empty; addAmount = 0;
		}
	}

	/// <summary>
	/// pages, addItems and unlockSongs stay null until Start fills them from storelist.xml.
	/// </summary>
	public class ProductRecord{
		public bool purchased;
		public string prodID;
		public string prodIdentifier;
		public string prodName;
		public string type;
		public int price;
		public ProductPage[] pages;
		public ProductAdd[] addItems;
		public string[] unlockSongs;

		public ProductRecord(){
			purchased = false; prodID = string.Empty; prodIdentifier = string.Empty;
			prodName = string.Empty; type = string.Empty; price = 0;
		}
	}

	public class LocaleData{
		public string hk;
		public string cn;
		public string en;
		public string jp;

		public LocaleData(){
			hk = string.Empty; cn = string.Empty; en = string.Empty; jp = string.Empty;
		}
	}

	/// <summary>
	/// One requirement from unlocklist.xml: the songid, chart and type attributes, plus the element
	/// text as amount.
	/// </summary>
	public class UnlockData{
		public string songID;
		public int chart;
		public string type;
		public int amount;

		public UnlockData(){
			songID = string.Empty; chart = 0; type = string.Empty; amount = 0;
		}
	}
	#endregion

	/// <summary>
	/// One of hk, cn, en or jp, chosen in Start from the system language; LocaleString reads the
	/// matching LocaleData field.
	/// </summary>
	public static string locale;
	public static bool isPremiere; //if this is true, song unlocking will be skipped & btn text will change
	public static ProductRecord[] productData;

	//Main song list, use this for icon projection.
	//Show songs will first check their "unlocked-ness" and will be added
	//to the sublist accordingly. This is loaded from songlist.xml
	public static SongData[] songData;

	//Sub list of printed songs. Use this to get songs that should be shown.
	//Visually arranged in integer[] order
	public static int[] showSongList;

	//Map for locale keys and the actual strings
	public static Dictionary<string,LocaleData> localeData;

	//Unlock requirements for locked songs
	public static Dictionary<string,UnlockData[]> unlockData;

	public static int numProducts{get{return productData.Length;}}

	//temporarily placed functions to handle difficulty texts
	public static string[] diffNames = {"CALM","ELATED","LUNATIC","ECSTASY","DYSTOPIA"};

	/// <summary>
	/// Draws the last four digits at five sixths of the font size using rich-text size tags.
	/// Example: score 1234567 with fontSize 60 gives "123&lt;size=50&gt;4567&lt;/size&gt;". A score
	/// under 10000 is drawn small in full.
	/// </summary>
	public static void SetScoreText(Text text, int score){
		string scoreStr = score.ToString();
		int subSize = text.fontSize*5/6;
		if(score < 10000){
			text.text = "<size="+subSize.ToString()+">"+scoreStr+"</size>";
		}else{
			text.text = scoreStr.Substring(0,scoreStr.Length-4)+"<size="+subSize.ToString()+">"+scoreStr.Substring(scoreStr.Length-4)+"</size>";
		}
	}

	/// <summary>
	/// accur is in hundredths of a percent. Padding to three digits keeps at least one digit before
	/// the point. Example: 9876 shows as 98.76% and 5 shows as 0.05%, with the two decimals drawn
	/// smaller.
	/// </summary>
	public static void SetAccuracyText(Text text, int accur){
		string accurStr = accur.ToString("000");
		int subSize = text.fontSize*5/6;
		text.text = accurStr.Substring(0,accurStr.Length-2)+".<size="+subSize.ToString()+">"+accurStr.Substring(accurStr.Length-2)+"</size>%";
	}

	/// <summary>
	/// price is in hundredths and is split the same way as accuracy: 1500 shows as 15.00, with the
	/// 00 drawn smaller.
	/// </summary>
	public static void SetPriceText(Text text, int price){
		string priceStr = price.ToString("000");
		int subSize = text.fontSize*5/6;
		text.text = "HK$"+priceStr.Substring(0,priceStr.Length-2)+".<size="+subSize.ToString()+">"+priceStr.Substring(priceStr.Length-2)+"</size>";
	}

	/// <summary>
	/// Maps a display position to its song through showSongList. A position out of range throws
	/// InvalidOperationException instead of returning null.
	/// </summary>
	public static SongData ShowDataAt(int index){
		if(index < 0 || index >= numAvailSongs){throw new System.InvalidOperationException("Argument \"index\" must be in [0, showSongList.Length).");}
		return songData[showSongList[index]];
	}

	public static int numSongs{get{return songData.Length;}}
	public static int numAvailSongs{get{return showSongList.Length;}}

	/// <summary>
	/// Returns the text for the current locale. It returns an empty string when the key is absent
	/// or locale is not one of the four codes.
	/// </summary>
	public static string LocaleString(string key){
		LocaleData ret;
		if(localeData.TryGetValue(key,out ret)){
			if(locale == "hk"){
				return ret.hk;
			}else if(locale == "cn"){
				return ret.cn;
			}else if(locale == "en"){
				return ret.en;
			}else if(locale == "jp"){
				return ret.jp;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the display position of the shown song with this ID, or 0 when no shown song has it.
	/// </summary>
	public static int FindAvailFromID(string id){
		for(int i=0;i<numAvailSongs;i++){
			if(ShowDataAt(i).songID == id){
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the songData index of the first song with this ID, or 0 when none matches.
	/// </summary>
	public static int FindSongFromID(string id){
		for(int i=0;i<numSongs;i++){
			if(songData[i].songID == id){
				return i;
			}
		}
		return 0;
	}

	//filter is a bitmask, only unlocked songs are ever shown
	//first bit - unlock ECS, show if ECS unlocked
	//second bit - unlock DYS, show if DYS unlocked
	//third&fourth bit - Calm clear, 01-No clear, 10-Clear, 11-Hard clear
	//fifth&sixth bit - Calm FC, 01-NoFC, 10-HAF/FC, 11-PFC
	//seventh&eighth bit - Elated clear
	//ninth&tenth bit - Elated FC
	//11th/12th - Lunatic clear, 13th/14th - Lunatic FC
	//15th/16th - Ecstasy clear, 17th/18th - Ecstasy FC
	//sort: 0-No SORT/original, name, artist, bpm[0/1], level[calm,elated,lunt,ecs],
	//score[c,e,l,ecs], accuracy[c,e,l,ecs]
	public static int FilterAndSort(int filter=0x0,int sort=0,bool reverseOrder=false,bool apply=true){
		// Returns how many songs pass the filter. With apply false it only counts and leaves
		// showSongList unchanged. A two-bit field of 0 adds no condition. Example: filter 0x9 sets
		// bit 0 and puts 10 in the CALM clear field, so only unlocked songs with ECSTASY unlocked
		// and a CALM clear of 1 or more pass.
		int numSongs_new = 0;
		bool[] showSong = new bool[numSongs];
		
		for(int i=0;i<numSongs;i++){
			// Every test below can only narrow this starting value, so a locked song never passes.
			showSong[i] = songData[i].unlocked;
			if((filter & 0x1) == 0x1){ //ECS filter
				showSong[i] = (showSong[i] && songData[i].ecsUnlocked);
			}
			if((filter & 0x2) == 0x2){ //DYS filter
				showSong[i] = (showSong[i] && songData[i].dysUnlocked);
			}
			if(((filter & 0xC) >> 2) == 0x1){ //CALM clear filter, 0-No clear, !0-Clear, 2-Hard clear
				showSong[i] = (showSong[i] && (songData[i].record[0].clear == 0));
			}else if(((filter & 0xC) >> 2) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[0].clear >= 1));
			}else if(((filter & 0xC) >> 2) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[0].clear == 2));
			}

			if(((filter & 0x30) >> 4) == 0x1){ //CALM FC filter, 0-NoFC, !0-HAF/FC, 2-PFC
				showSong[i] = (showSong[i] && (songData[i].record[0].fullCombo == 0));
			}else if(((filter & 0x30) >> 4) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[0].fullCombo > 0));
			}else if(((filter & 0x30) >> 4) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[0].fullCombo == 2));
			}

			if(((filter & 0xC0) >> 6) == 0x1){ //ELATED clear filter
				showSong[i] = (showSong[i] && (songData[i].record[1].clear == 0));
			}else if(((filter & 0xC0) >> 6) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[1].clear >= 1));
			}else if(((filter & 0xC0) >> 6) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[1].clear == 2));
			}

			if(((filter & 0x300) >> 8) == 0x1){ //ELATED FC filter
				showSong[i] = (showSong[i] && (songData[i].record[1].fullCombo == 0));
			}else if(((filter & 0x300) >> 8) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[1].fullCombo > 0));
			}else if(((filter & 0x300) >> 8) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[1].fullCombo == 2));
			}

			if(((filter & 0xC00) >> 10) == 0x1){ //LUNATIC clear filter
				showSong[i] = (showSong[i] && (songData[i].record[2].clear == 0));
			}else if(((filter & 0xC00) >> 10) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[2].clear >= 1));
			}else if(((filter & 0xC00) >> 10) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[2].clear == 2));
			}

			if(((filter & 0x3000) >> 12) == 0x1){ //LUNATIC FC filter
				showSong[i] = (showSong[i] && (songData[i].record[2].fullCombo == 0));
			}else if(((filter & 0x3000) >> 12) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[2].fullCombo > 0));
			}else if(((filter & 0x3000) >> 12) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[2].fullCombo == 2));
			}

			if(((filter & 0xC000) >> 14) == 0x1){ //ECSTASY clear filter
				showSong[i] = (showSong[i] && (songData[i].record[3].clear == 0));
			}else if(((filter & 0xC000) >> 14) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[3].clear >= 1));
			}else if(((filter & 0xC000) >> 14) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[3].clear == 2));
			}

			if(((filter & 0x30000) >> 16) == 0x1){ //ECSTASY FC filter
				showSong[i] = (showSong[i] && (songData[i].record[3].fullCombo == 0));
			}else if(((filter & 0x30000) >> 16) == 0x2){
				showSong[i] = (showSong[i] && (songData[i].record[3].fullCombo > 0));
			}else if(((filter & 0x30000) >> 16) == 0x3){
				showSong[i] = (showSong[i] && (songData[i].record[3].fullCombo == 2));
			}

			if(showSong[i]){numSongs_new++;}
		}

		if(apply){
			// The list is rebuilt in songData order before sorting, so sort 0 keeps file order.
			showSongList = new int[numSongs_new];
			numSongs_new = 0;
			for(int i=0;i<numSongs;i++){
				if(showSong[i]){
					showSongList[numSongs_new] = i; numSongs_new++;
				}
			}

			int tempInt;
			// Ascending bubble sort on the key that sort selects: 1 is name, 2 is artist, 3 and 4
			// are the two BPMs, 5-8 are levels, 9-12 are scores and 13-16 are accuracies, each
			// from CALM to ECSTASY. Swaps happen only on a strictly greater key, so equal songs
			// keep their order, and names and artists compare case-insensitively. Any other
			// nonzero sort value never swaps. ShowDataAt already reads the new list here.
			if(sort != 0){ //bubble sort
				for(int i=numSongs_new-1;i>0;i--){
					for(int j=0;j<i;j++){
						if(((sort == 1 && string.Compare(ShowDataAt(j).songName,ShowDataAt(j+1).songName,true) > 0))
						 ||((sort == 2 && string.Compare(ShowDataAt(j).artist,ShowDataAt(j+1).artist,true) > 0))
						 ||((sort == 3 && ShowDataAt(j).bpm[0] > ShowDataAt(j+1).bpm[0]))
						 ||((sort == 4 && ShowDataAt(j).bpm[1] > ShowDataAt(j+1).bpm[1]))
						 ||((sort == 5 && ShowDataAt(j).level[0] > ShowDataAt(j+1).level[0]))
						 ||((sort == 6 && ShowDataAt(j).level[1] > ShowDataAt(j+1).level[1]))
						 ||((sort == 7 && ShowDataAt(j).level[2] > ShowDataAt(j+1).level[2]))
						 ||((sort == 8 && ShowDataAt(j).level[3] > ShowDataAt(j+1).level[3]))
						 ||((sort == 9 && ShowDataAt(j).record[0].score > ShowDataAt(j+1).record[0].score))
						 ||((sort == 10 && ShowDataAt(j).record[1].score > ShowDataAt(j+1).record[1].score))
						 ||((sort == 11 && ShowDataAt(j).record[2].score > ShowDataAt(j+1).record[2].score))
						 ||((sort == 12 && ShowDataAt(j).record[3].score > ShowDataAt(j+1).record[3].score))
						 ||((sort == 13 && ShowDataAt(j).record[0].accuracy > ShowDataAt(j+1).record[0].accuracy))
						 ||((sort == 14 && ShowDataAt(j).record[1].accuracy > ShowDataAt(j+1).record[1].accuracy))
						 ||((sort == 15 && ShowDataAt(j).record[2].accuracy > ShowDataAt(j+1).record[2].accuracy))
						 ||((sort == 16 && ShowDataAt(j).record[3].accuracy > ShowDataAt(j+1).record[3].accuracy))){
							tempInt = showSongList[j];
							showSongList[j] = showSongList[j+1];
							showSongList[j+1] = tempInt;
						}
					}
				}
			}

			// Reversal runs after the sort, so it turns ascending into descending, and with sort 0
			// it reverses file order. Ties are reversed too.
			if(reverseOrder){
				for(int i=0;i<numSongs_new/2;i++){
					tempInt = showSongList[i];
					showSongList[i] = showSongList[numSongs_new-1-i];
					showSongList[numSongs_new-1-i] = tempInt;
				}
			}
		}

		return numSongs_new;
	}

	/// <summary>
	/// Uses up one of Session.challengeTimes. Once the count reaches 0 it is clamped there, and
	/// every unlock not saved in PlayerPrefs is withdrawn from memory.
	/// </summary>
	public static void ResetTempUnlocks(){
		Session.challengeTimes--;
		if(Session.challengeTimes <= 0){
			Session.challengeTimes = 0;
			for(int i=0;i<numSongs;i++){
				if(PlayerPrefs.GetInt(songData[i].songID+"_ecsunlocked",0) == 0){
					songData[i].ecsUnlocked = false;
					songData[i].chartsUnlocked = 3; //3 should be the highliest non-dystopia level available
				}
				// This check runs after the ECSTASY check, so its chartsUnlocked of 0 overrides
				// the 3 set above. Songs in the default pack stay unlocked, and dysUnlocked is
				// left as it is.
				if(PlayerPrefs.GetInt(songData[i].songID+"_unlocked",0) == 0 && songData[i].pack != "default"){
					songData[i].unlocked = false;
					songData[i].chartsUnlocked = 0;
				}
			}
		}
	}

	/// <summary>
	/// Clears the in-memory purchased flag of a non-consumable product when any of its grants is
	/// not in effect: it has a premierestatus item while isPremiere is false, or one of its unlock
	/// songs is still locked. Nothing is written to PlayerPrefs. It needs songData, productData and
	/// isPremiere to be set, which is why Start calls it last.
	/// </summary>
	private void ResetPurchasesIfDataLost(){
		for(int i=0;i<productData.Length;i++){
			if(productData[i].purchased && productData[i].type != "consumable"){
				bool grantsInEffect = true;
				for(int j=0;j<productData[i].addItems.Length;j++){
					if(productData[i].addItems[j].addType == "premierestatus" && !isPremiere){grantsInEffect = false;}
				}
				for(int j=0;j<productData[i].unlockSongs.Length;j++){
					if(!songData[FindSongFromID(productData[i].unlockSongs[j])].unlocked){
						grantsInEffect = false;
					}
				}
				if(!grantsInEffect){productData[i].purchased = false;}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);

		//Something for the LOCALE
		SystemLanguage appLocale = Application.systemLanguage;
		// Generic Chinese is treated like traditional Chinese (hk).
		if(appLocale == SystemLanguage.ChineseTraditional || appLocale == SystemLanguage.Chinese){
			locale = "hk";
		}else if(appLocale == SystemLanguage.ChineseSimplified){
			locale = "cn";
		}else if(appLocale == SystemLanguage.Japanese){
			locale = "jp";
		}else{
			locale = "en";
		}

		//Is premiere? Runtime platform overrides playerprefs.
		if(PlayerPrefs.GetInt("premiere",0) == 1 || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer){
			// Reached on iPhone and macOS players whatever the saved flag; on other platforms,
			// only when the saved premiere flag is 1.
			isPremiere = true;
		}else{
			isPremiere = false;
		}
		//Import data
		TextAsset inputData = Resources.Load("Settings/songlist") as TextAsset;
		XmlDocument dataDoc = new XmlDocument();
		dataDoc.LoadXml(inputData.text);

		// All four XML files are read the same way. The document's second top-level node is the
		// list root, and each of its children is one record whose fields are read by child
		// position rather than by name, so reordering elements in the XML changes which field gets
		// which value.
		XmlNodeList baseNode = dataDoc.ChildNodes[1].ChildNodes;
		songData = new SongData[baseNode.Count];
		for(int i=0;i<numSongs;i++){
			songData[i] = new SongData();
			// Song children by position: 0 version, 1 type, 2 pack, 3 name, 4 artist, 5 the two
			// BPMs, 6 chart levels, 7 vibration entries.
			songData[i].songID = baseNode[i].Attributes["id"].InnerText;
			songData[i].version = baseNode[i].ChildNodes[0].InnerText;
			songData[i].songType = baseNode[i].ChildNodes[1].InnerText;
			songData[i].pack = baseNode[i].ChildNodes[2].InnerText;
			// When a name or artist has two variants, only the cn locale uses the second; every
			// other locale uses the first.
			if(baseNode[i].ChildNodes[3].ChildNodes.Count == 2 && locale == "cn"){
				songData[i].songName = baseNode[i].ChildNodes[3].ChildNodes[1].InnerText;
			}else{
				songData[i].songName = baseNode[i].ChildNodes[3].ChildNodes[0].InnerText;
			}
			if(baseNode[i].ChildNodes[4].ChildNodes.Count == 2 && locale == "cn"){
				songData[i].artist = baseNode[i].ChildNodes[4].ChildNodes[1].InnerText;
			}else{
				songData[i].artist = baseNode[i].ChildNodes[4].ChildNodes[0].InnerText;
			}
			for(int j=0;j<2;j++){
				// The invariant culture keeps "." as the decimal separator whatever the device
				// culture is.
				songData[i].bpm[j] = System.Single.Parse(baseNode[i].ChildNodes[5].ChildNodes[j].InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			for(int j=0;j<5;j++){ //if there are less than 5 difficulties, the unmentioned difficulties will default to zero
				// Records are loaded only for charts that are listed; the others keep their zeroed
				// ChartRecord.
				if(j < baseNode[i].ChildNodes[6].ChildNodes.Count){
					songData[i].level[j] = System.Int32.Parse(baseNode[i].ChildNodes[6].ChildNodes[j].InnerText);
					songData[i].record[j].fullCombo = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_fcombo",0);
					songData[i].record[j].clear = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_clear",0);
					songData[i].record[j].score = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_score",0);
					songData[i].record[j].accuracy = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_accur",0);
					songData[i].record[j].maxCombo = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_mcombo",0);
					songData[i].record[j].playCount = PlayerPrefs.GetInt(songData[i].songID+"_"+j.ToString()+"_pcount",0);
				}
			}
			songData[i].vibrate = new bgVibrationData[baseNode[i].ChildNodes[7].ChildNodes.Count];
			for(int j=0;j<baseNode[i].ChildNodes[7].ChildNodes.Count;j++){
				songData[i].vibrate[j] = new bgVibrationData();
				songData[i].vibrate[j].bpm = System.Single.Parse(baseNode[i].ChildNodes[7].ChildNodes[j].Attributes["bpm"].InnerText, System.Globalization.CultureInfo.InvariantCulture);
				songData[i].vibrate[j].start = System.Int32.Parse(baseNode[i].ChildNodes[7].ChildNodes[j].Attributes["start"].InnerText);
			}
			songData[i].unlocked = (PlayerPrefs.GetInt(songData[i].songID+"_unlocked",0) == 1 || songData[i].pack == "default");
			songData[i].ecsUnlocked = PlayerPrefs.GetInt(songData[i].songID+"_ecsunlocked",0) == 1;
			// DYSTOPIA can count as unlocked only when the song lists a fifth level above 0.
			songData[i].dysUnlocked = songData[i].level[4]>0? (PlayerPrefs.GetInt(songData[i].songID+"_dysunlocked",0) == 1) : false;
			// Example: an unlocked song with ECSTASY locked but the DYSTOPIA flag saved gets 3,
			// because 5 needs both flags.
			if(!songData[i].unlocked){
				songData[i].chartsUnlocked = 0;
			}else{
				songData[i].chartsUnlocked = 3;
				if(songData[i].ecsUnlocked){
					songData[i].chartsUnlocked = 4;
					if(songData[i].dysUnlocked){
						songData[i].chartsUnlocked = 5;
					}
				}
			}
		}
		// The list starts with every unlocked song shown in file order.
		FilterAndSort(0,0,false,true);

		// The locale table must load before the store list, because page names and descriptions go
		// through LocaleString.
		inputData = Resources.Load("Settings/localelist") as TextAsset;
		dataDoc = new XmlDocument();
		dataDoc.LoadXml(inputData.text);

		// Each locale entry holds the hk, cn, en and jp texts as children 0-3 and is keyed by its
		// name attribute; Dictionary.Add throws on a repeated name.
		baseNode = dataDoc.ChildNodes[1].ChildNodes;
		localeData = new Dictionary<string,LocaleData>();
		for(int i=0;i<baseNode.Count;i++){
			LocaleData thisItem = new LocaleData();
			thisItem.hk = baseNode[i].ChildNodes[0].InnerText;
			thisItem.cn = baseNode[i].ChildNodes[1].InnerText;
			thisItem.en = baseNode[i].ChildNodes[2].InnerText;
			thisItem.jp = baseNode[i].ChildNodes[3].InnerText;
			localeData.Add(baseNode[i].Attributes["name"].InnerText,thisItem);
		}

		inputData = Resources.Load("Settings/unlocklist") as TextAsset;
		dataDoc = new XmlDocument();
		dataDoc.LoadXml(inputData.text);
		unlockData = new Dictionary<string,UnlockData[]>();
		// The first child of each unlock entry holds its requirement elements. The array is keyed
		// by the entry's id attribute, and a repeated id throws.
		baseNode = dataDoc.ChildNodes[1].ChildNodes;
		for(int i=0;i<baseNode.Count;i++){
			UnlockData[] thisData = new UnlockData[baseNode[i].ChildNodes[0].ChildNodes.Count];
			for(int j=0;j<baseNode[i].ChildNodes[0].ChildNodes.Count;j++){
				thisData[j] = new UnlockData();
				thisData[j].songID = baseNode[i].ChildNodes[0].ChildNodes[j].Attributes["songid"].InnerText;
				thisData[j].chart = System.Int32.Parse(baseNode[i].ChildNodes[0].ChildNodes[j].Attributes["chart"].InnerText);
				thisData[j].type = baseNode[i].ChildNodes[0].ChildNodes[j].Attributes["type"].InnerText;
				thisData[j].amount = System.Int32.Parse(baseNode[i].ChildNodes[0].ChildNodes[j].InnerText);
			}
			unlockData.Add(baseNode[i].Attributes["id"].InnerText,thisData);
		}

		inputData = Resources.Load("Settings/storelist") as TextAsset;
		dataDoc = new XmlDocument();
		dataDoc.LoadXml(inputData.text);
		baseNode = dataDoc.ChildNodes[1].ChildNodes;

		int actualItems;
		// On iPhone and macOS players the first store entry is dropped: the array is one shorter
		// and k reads entry i+1.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer){ //In iOS/OSX only
			actualItems = baseNode.Count-1;
		}else{
			actualItems = baseNode.Count;
		}
		productData = new ProductRecord[actualItems]; //Skip the first item in iOS & OSX
		int k;
		for(int i=0;i<numProducts;i++){
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer){k = i+1;}else{k = i;}
			//When the app is iOS/OSX, skip the first item
			productData[i] = new ProductRecord();
			// prodIdentifier is a fixed prefix followed by prodID.
			productData[i].prodID = baseNode[k].Attributes["id"].InnerText;
			productData[i].prodIdentifier = "com.cqubegames.tsumamia."+productData[i].prodID;
			// Product children by position: 0 type, 1 pages, 2 price, 3 unlock song IDs, 4 added
			// items.
			productData[i].type = baseNode[k].ChildNodes[0].InnerText;
			productData[i].price = System.Int32.Parse(baseNode[k].ChildNodes[2].InnerText);
			//product pages
			productData[i].pages = new ProductPage[baseNode[k].ChildNodes[1].ChildNodes.Count];
			//product additional adds
			productData[i].addItems = new ProductAdd[baseNode[k].ChildNodes[4].ChildNodes.Count];
			//product's unlocked songs
			productData[i].unlockSongs = new string[baseNode[k].ChildNodes[3].ChildNodes.Count];

			for(int j=0;j<baseNode[k].ChildNodes[3].ChildNodes.Count;j++){
				productData[i].unlockSongs[j] = baseNode[k].ChildNodes[3].ChildNodes[j].InnerText;
			}

			for(int j=0;j<baseNode[k].ChildNodes[4].ChildNodes.Count;j++){
				productData[i].addItems[j] = new ProductAdd();
				productData[i].addItems[j].addType = baseNode[k].ChildNodes[4].ChildNodes[j].Attributes["type"].InnerText;
				productData[i].addItems[j].addAmount = System.Int32.Parse(baseNode[k].ChildNodes[4].ChildNodes[j].InnerText);
			}

			for(int j=0;j<baseNode[k].ChildNodes[1].ChildNodes.Count;j++){
				productData[i].pages[j] = new ProductPage();
				productData[i].pages[j].pageBindID = baseNode[k].ChildNodes[1].ChildNodes[j].Attributes["bind"].InnerText;
				productData[i].pages[j].pageName = LocaleString(baseNode[k].ChildNodes[1].ChildNodes[j].ChildNodes[0].InnerText);
				productData[i].pages[j].pageDesc = LocaleString(baseNode[k].ChildNodes[1].ChildNodes[j].ChildNodes[1].InnerText);
			}

			// prodName comes from the first page, so each product needs at least one page.
			productData[i].prodName = productData[i].pages[0].pageName;
			// This is the saved purchase flag; ResetPurchasesIfDataLost may still clear it in
			// memory.
			productData[i].purchased = PlayerPrefs.GetInt(productData[i].prodID+"_purchased",0) == 1;
		}
		ResetPurchasesIfDataLost();
	}

	// Update is called once per frame
	void Update () {
	}
}
