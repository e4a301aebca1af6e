/*
 * Keeps the player's preferences, progress and play statistics in a single lazily created instance
 * backed by the storage unit EVDAFEN.Storage.persistent. Most getters first call Set with a
 * default and the flag false, then read the key. Setters write the same key with the flag true.
 * Level numbers are global across packs: Original covers 1–20 and every other pack covers 21–32,
 * and helpers at the end convert between level numbers, packs and scene names. Per-level keys are
 * built by concatenation, so GetLevelStar(5, true) reads "LevelStar5-True".
 */
using System;
using System.Text;
using UnityEngine;

public class UserSettings {
	/// <summary>
	/// Runs once before the class is first used, so the 60 fps frame rate target is set before any
	/// setting is read.
	/// </summary>
	static UserSettings(){
		Application.targetFrameRate = 60 ;
	}
	
	private static void SetQuality(int level, bool force){
		QualitySettings.SetQualityLevel(level, force);
		// The level also indexes QualitySettings.names, so a level outside that array throws here,
		// after the quality level has already been set.
		UnityEngine.Debug.Log("Set quality to " + QualitySettings.names[level]);
	}
	
	private static UserSettings _instance ;
	
	private bool _expert ;
	
	public static UserSettings I {
		get {
			// Created on first access with no locking; the public constructor still allows other
			// instances with their own cached state.
			if(_instance == null){
				_instance = new UserSettings() ;
			}
			return _instance ;
		}
	}
	
	
	private EVDAFEN.StorageUnit settings ;
	
	/// <summary>
	/// The default faces Vector3.back; Load replaces it with the stored value and Calibrate
	/// overwrites it.
	/// </summary>
	public Quaternion centerCalibration = Quaternion.LookRotation(Vector3.back, Vector3.up);

	public UserSettings() {
		settings = EVDAFEN.Storage.persistent;		
		
		// Load must run after settings is assigned, because it reads through it.
		Load();
	}


	public bool expert { get { return _expert ; } }	

	private void Load(){
		settings.SetTyped("centerCalibration", Quaternion.LookRotation(Vector3.back, Vector3.up), false);
		centerCalibration = settings.GetQuaternion("centerCalibration");

		// _expert is a cache: the expert property returns it without touching storage, and only
		// Load and SetExpert refresh it.
		_expert = GetExpert();
	}

	public void ResetToDefaults() {
		// Load runs again afterwards so the cached centerCalibration and _expert match the storage
		// after the delete.
		settings.Delete();
		Load();
	}

	// NOTE: make sure you're at rest.
	public void Calibrate() {
		Vector3 vec = Input.acceleration;
		// Unity's Normalize leaves a zero vector at zero, so the length check below is still valid
		// after normalizing.
		vec.Normalize();

		// For lack of a better option, if we're perfectly flat, use -z as the down vector.
		if(vec.sqrMagnitude == 0f) vec = new Vector3(0f, 0f, -1f);

		// The measured gravity direction becomes the forward axis of the calibration rotation.
		centerCalibration = Quaternion.LookRotation(vec, Vector3.up);
		settings.SetTyped("centerCalibration", centerCalibration, true);
	}
	
	public bool GetHasPlayedIntroMovie(){
		settings.Set("HasPlayedIntroMovie", false, false);
		
		return settings.GetBool("HasPlayedIntroMovie");
		
	}
	
	public void SetHasPlayedIntroMovie(bool value){
		settings.Set("HasPlayedIntroMovie", value, true);
	}
	
	public bool GetEnforceInternet(){
		if(GetIsPayingUser())
		{
			if(UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("Is Paying User");
			return false;
		}
		
		// Needs at least one ad network enabled in the build settings; otherwise connectivity is
		// never checked.
		if(!BuildSettings.Current.ChartBoostEnabled && !BuildSettings.Current.VungleEnabled){
			if(UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("No ads enabled");
			
			return false;
		}
		
		bool isNotConnected = Application.internetReachability == NetworkReachability.NotReachable;
		
		if(UnityEngine.Debug.isDebugBuild)
			if(isNotConnected)
			UnityEngine.Debug.Log("Isn't connected to the internet");
			else
			UnityEngine.Debug.Log("Is connected to the internet");
		
		// Returns true only for a non-paying user, with an ad network enabled and no reachable
		// network.
		return isNotConnected;
	}
	
	public int GetDayAndUpdateDayStats(){
		DateTime firstTimePlayed = GetFirstTimePlayed();
		
		// Counts whole days since the first launch. On the very first call, firstTimePlayed is
		// about now, so Days is 0.
		TimeSpan timeDif = DateTime.Now - firstTimePlayed;
		
		// The old value is read before it is overwritten on the next line, so the comparisons
		// below use the previous visit's day.
		int lastPlayedDay = GetLastPlayedDay();
		SetLastPlayedDay(timeDif.Days);
		
		// same day  no changes
		if(timeDif.Days == lastPlayedDay)
		{
			
		}
		// consecutive day 
		else if(timeDif.Days == lastPlayedDay + 1)
		{
			SetConsecutiveDay(GetConsecutiveDay() + 1);
			SetTotalDays(GetTotalDays() + 1);
		}
		else{
			SetConsecutiveDay(0);
			SetTotalDays(GetTotalDays() + 1);
		}

		return timeDif.Days;
	}
	
	private int GetLastPlayedDay(){
		settings.Set("lastPlayedDay", 0, false);
		return settings.GetInt("lastPlayedDay");
	}

	private void SetLastPlayedDay(int day){
		settings.Set("lastPlayedDay", day, true);
	}
	
	public int GetConsecutiveDay(){
		settings.Set("consecutivePlayedDay", 0, false);
		return settings.GetInt("consecutivePlayedDay");
	}
	
	private void SetConsecutiveDay(int days){
		settings.Set("consecutivePlayedDay", days, true);
	}
	
	public int GetTotalDays(){
		// Defaults to 1 so the first day counts without going through the update branches, which
		// are skipped when Days and lastPlayedDay are both 0.
		settings.Set("totalDays", 1, false);
		return settings.GetInt("totalDays");
	}
	
	public void SetTotalDays(int days){
		settings.Set("totalDays", days, true);
	}
	
	public bool IsFirstTimePlaying(){
		// Has must be checked before GetFirstTimePlayed, whose Set on the same key can store it
		// and change the answer.
		bool isFirstTime = !settings.Has("firstTimePlayed");
		
		GetFirstTimePlayed();
		
		return isFirstTime;
	}
	
	public DateTime GetFirstTimePlayed(){
		// The timestamp is kept as the decimal text of DateTime.ToBinary and read back as a long
		// to restore the DateTime.
		settings.Set("firstTimePlayed", DateTime.Now.ToBinary().ToString(), false);
		long temp = settings.GetLong("firstTimePlayed");
		
		return DateTime.FromBinary(temp);
	}
	
	public int GetTimesPlayed(){
		settings.Set("timesPlayed", 0, false);
		return settings.GetInt("timesPlayed");
	}
	
	public void IncreaseTimesPlayed(){
		settings.Set("timesPlayed", GetTimesPlayed() + 1, true);
	}
	
	//----------+  Expert
	public void SetExpert(bool value){
		_expert = value;
		
		settings.Set("Expert", _expert, true);
	}
	
	public bool GetExpert(){	
		settings.Set("Expert", false, false);
		return settings.GetBool("Expert");
	}
	
	public int GetLevelStar(int levelNum, bool expert) {
		return settings.GetInt("LevelStar" + levelNum + "-" + expert);
	}	
	
	public void SetLevelStar(int levelNum, int starValue, bool expert) {
		settings.Set("LevelStar" + levelNum + "-" + expert, starValue, true);
	}
	
	public bool GetIsAllGold(int pFirstLevel, int pLastLevel, bool pExpert){
		// The range is inclusive and needs 3 stars in every level. An empty range, first greater
		// than last, returns true.
		for(int i = pFirstLevel; i <= pLastLevel; i++){
			if( GetLevelStar(i, pExpert) != 3){
				return false;
			}
		}
		return true;
	}

	public string GetSegmentedTimesPlayed(){
		return SpecialSegmentString(GetTimesPlayed());
	}

	public static string SpecialSegmentString(int num){
		if(num >= 500){
			return "500+";
		}else if(num >= 250){
			return "250-499";
		}else if(num >= 100){
			return "100-249";
		}else if(num >= 50){
			return "50-99";
		}else if(num >= 30){
			// Example: 37 gives bucket 30, so "30-39". At 10–29, 12 gives bucket 10, so "10-14".
			// Below 10 the exact count is returned, and 300 falls into "250-499".
			int bucket = (num / 10) * 10;
			return bucket + "-" + (bucket + 9);
		}else if(num >= 10){
			int bucket = (num / 5) * 5;
			return bucket + "-" + (bucket + 4);
		}else{
			return num.ToString();
		}
	}
	
	//---------| Max Selectable and Highest Played Levels
	public void SetLastSelectedLevel(int level){
		LevelPack pack = GetPackFromLevelNum(level);
		settings.Set("LastSelectedLevel" + pack.ToString(), level, true);
	}
	
	public int GetLastSelectedLevel(LevelPack pack){
		string packName = pack.ToString();
		settings.Set("LastSelectedLevel" + packName, GetPackMinLevel(pack), false);
		// The read value is clamped to one below the pack maximum: 1..19 for Original and 21..31
		// for other packs.
		return Mathf.Clamp(settings.GetInt("LastSelectedLevel" + packName), GetPackMinLevel(pack), GetPackMaxLevel(pack) - 1);
	}
	
	public void SetCompletedLevel(int level, bool expert){
		//---------+ Max Selectable Level
		LevelPack pack = GetPackFromLevelNum(level);
		int maxSelectable = GetMaxSelectableLevel(pack);
		string packName = pack.ToString();
		
		// Only raises the stored maximum. With maxSelectable 5, completing level 5 stores 6. With
		// maxSelectable 10, the stored value stays 10.
		if(level + 1 >= maxSelectable)
			settings.Set("MaxSelectableLevel" + packName, level + 1, true);
		
		// Completing a pack's last level, such as 20, makes level 21 the last selection of the
		// next pack. The Original maximum is stored as 21 and later clamped back to 20.
		SetLastSelectedLevel(level + 1);
	}
	
	public void ResetHighestPlayedLevel(){
		foreach(LevelPack pack in Enum.GetValues(typeof(LevelPack))){
			// Min−1 (0 for Original, 20 otherwise) is the same value GetHighestPlayedLevel uses as
			// its default, meaning nothing has been played.
			settings.Set("HighestPlayedLevel" + pack.ToString(), GetPackMinLevel(pack) - 1, true);
		}
	}
	
	public int GetMaxSelectableLevel(LevelPack pack){	
		// Debug builds skip storage and unlock every level: 20 for Original and 31 for Extended.
		if(UnityEngine.Debug.isDebugBuild){
			if(pack == LevelPack.Extended){
				return GetPackMaxLevel(pack) - 1;
			}
			return GetPackMaxLevel(pack);
		}
		
		// max selectable level 
		string packName = pack.ToString();
		settings.Set("MaxSelectableLevel" + packName, GetPackMinLevel(pack), false);
		int maxSelectable = Mathf.Clamp(settings.GetInt("MaxSelectableLevel" + packName), GetPackMinLevel(pack), GetPackMaxLevel(pack));
		
		return maxSelectable;
	}
	
	public void SetMaxSelectableLevel(int pLevel){
		LevelPack pack = GetPackFromLevelNum(pLevel);
		string packName = pack.ToString();
		settings.Set("MaxSelectableLevel" + packName, pLevel, true);
	}
	
	public void SetLastPlayedLevel(int level){
		settings.Set("LastPlayedLevel", level, true);
	}
	
	public int GetLastPlayedLevel(){
		settings.Set("LastPlayedLevel", 1, false);
		return settings.GetInt("LastPlayedLevel");
	}
	
	//----------| User Name
	public string GetUserName(){
		settings.Set("UserName", Language.Get("Player"), false);
		return settings.GetString("UserName");
	}
	public void SetUserName(string name){
		settings.Set("UserName", name, true);
	}
	
	
	//----------| Bests
	public float GetBestTime(int levelNum, bool expert){	
		float bestTime =  settings.GetFloat("BestTime" + levelNum + "-" + expert);
		
		
		return bestTime;
	}
	
	public void SetBestTime(float time, int levelNum, bool expert) {
		settings.Set("BestTime" + levelNum + "-" + expert, time, true);
	}
	
	public void RemoveBestTime(int levelNum, bool expert)
	{
		settings.Delete("BestTime" + levelNum + "-" + expert);
	}
	
	public bool GetPostResults(){
		settings.Set("PostResults", true, false);
		return settings.GetBool("PostResults");
	}
	
	public void SetPostResults(bool value){
		settings.Set("PostResults", value, true);
	}
	
	//----------| Vibration
	public bool GetVibration(){
		settings.Set("Vibration", true, false);		
		return settings.GetBool("Vibration");
	}
	
	public void SetVibration(bool value){
		settings.Set("Vibration", value, true);		
	}
	
	//---------| Highest Played Level

	public int GetHighestPlayedLevel(LevelPack pack) {
		string packName = pack.ToString();
		settings.Set("HighestPlayedLevel" + packName, GetPackMinLevel(pack) - 1, false);
		int highestPlayedLevel = settings.GetInt("HighestPlayedLevel" + packName);
		return highestPlayedLevel;
	}

	
	public void SetHighestPlayedLevel(int value) {
		LevelPack pack = GetPackFromLevelNum(value);
		string packName = pack.ToString();
		// Math.Max makes this value only grow within a pack; a lower level never replaces a higher
		// one.
		settings.Set("HighestPlayedLevel" + packName, Math.Max(value, GetHighestPlayedLevel(pack)), true);
	}
	
	//---------| Skippable Ads
	public int GetSkipableAdsSeen(){
		settings.Set("SkipableAdsSeen", 0, false);
		return settings.GetInt("SkipableAdsSeen");
	}
	
	public void SetSkipableAdsSeen(int value){
		settings.Set("SkipableAdsSeen", value, true);
	}
	
	//-------------+ first time in LevelComplete
	public bool GetFirstTimeInLevelComplete(){
		settings.Set("FirstTimeInLevelComplete", true, false);
		return settings.GetBool("FirstTimeInLevelComplete");
	}
	
	public void SetFirstTimeInLevelComplete(bool value){
		settings.Set("FirstTimeInLevelComplete", value, true);
	}
	
	public bool GetHasAnyProgress(){
		// Only levels 1–10 are checked, in both normal and expert mode; stars on later levels do
		// not count.
		for(int i =1; i <= 10; i++)
		{
			if(GetLevelStar(i, false) != 0)
				return true; 
			if(GetLevelStar(i, true) != 0)
				return true; 
		}
		return false;
	}
	
	//------------+ String Settings
	
	public void SetString(string pName, string value){
		settings.Set(pName, value, true);
	}
	
	public string GetString(string pName, string pDefault = null){
		settings.Set(pName, pDefault, false);
		return settings.GetString(pName);
	}
	
	//------------| Has Shown You Are Good
	public bool GetHasShownYouAreGood()
	{
		settings.Set("HasShownYouAreGood", false, false);
		return settings.GetBool("HasShownYouAreGood");
	}
	
	public void SetHasShownYouAreGood(bool value)
	{
		settings.Set("HasShownYouAreGood", value, true);
	}
	
	public bool GetIsPayingUser(){
		settings.Set("IsPayingUser", false, false);
		return settings.GetBool("IsPayingUser");
	}
	
	public void SetIsPayingUser(bool pIsPayingUser){
		settings.Set("IsPayingUser", pIsPayingUser, true);
	}
	
	
	public int GetLevelsCompleted(){
		settings.Set("LevelsCompleted", 0, false);
		return settings.GetInt("LevelsCompleted");
	}
	
	public void IncreaseLevelsCompleted(){
		int levelsCompleted = GetLevelsCompleted();
		settings.Set("LevelsCompleted", levelsCompleted + 1, true);
		
	}
	
	public static float GetDifficultValue(float[] pValue){
		if(I.expert){
			// Expert mode goes 75% of the way from the first value to the second: {2, 6} gives 2 +
			// 4 × 0.75 = 5. It needs two elements in expert mode and one otherwise.
			return pValue[0] + ( pValue[1] - pValue[0]) * 0.75f;
		}
		
		return pValue[0];
		
	}

	//------------| Level Packs
	public LevelPack GetPackFromLevelNum(int level){
		// Returns the first pack, in enum order, whose inclusive range contains the level. Levels
		// outside every range, such as 0 or 40, fall back to Original.
		foreach(LevelPack pack in Enum.GetValues(typeof(LevelPack))){
			if(level >= GetPackMinLevel(pack) && level <= GetPackMaxLevel(pack)){
				return pack;
			}
		}
		return LevelPack.Original;
	}
	
	public int GetMaxLevel(){
		// Starts at 1 and takes the largest pack maximum, which is 32 when any pack other than
		// Original exists.
		int maxLevel = 1;
		foreach(LevelPack pack in Enum.GetValues(typeof(LevelPack))){
			maxLevel = Math.Max(maxLevel, GetPackMaxLevel(pack));
		}
		return maxLevel;
	}
	
	public int GetPackMinLevel(LevelPack pack){
		switch(pack){
			case LevelPack.Original:
				return 1;
			default:
				return 21;
		}
	}
	
	public int GetPackMaxLevel(LevelPack pack){
		switch(pack){
			case LevelPack.Original:
				return 20;
			default:
				return 32;
		}
	}
	
	public string GetSceneName(int levelToLoad){
		LevelPack pack = GetPackFromLevelNum(levelToLoad);
		switch(pack){
			case LevelPack.Extended:
				// Example: 25 gives "level2b-25" and 7 gives "level2-7".
				return "level2b-" + levelToLoad;
			default:
				return "level2-" + levelToLoad;
		}
	}
	
	public LevelPack GetCurrentPack(){
		LevelPack pack = LevelPack.Original;
		settings.Set("CurrentLevelPack", pack.ToString(), false);
		string packName = settings.GetString("CurrentLevelPack");
		// IsDefined matches the name exactly, case included, so the case-insensitive Parse only
		// runs on exact names. Any other stored text falls back to Original.
		if(Enum.IsDefined(typeof(LevelPack), packName)){
			pack = (LevelPack)Enum.Parse(typeof(LevelPack), packName, true);
		}
		return pack;
	}
	
	public void SetCurrentPack(LevelPack pack){
		settings.Set("CurrentLevelPack", pack.ToString(), true);
	}
	
	public int GetLevelCount(LevelPack pack){
		// Original has 20 levels and every other pack has 12.
		return GetPackMaxLevel(pack) - GetPackMinLevel(pack) + 1;
	}
	
	public int GetRelativeLevel(int level, LevelPack pack){
		// Converts a global level number to its position in the pack: level 23 in a pack starting
		// at 21 gives 3.
		return level - (GetPackMinLevel(pack) - 1);
	}

}
