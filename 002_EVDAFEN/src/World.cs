/*
 * Runs one level's lifecycle. Awake sets Time.timeScale to 0, resets the static level state, finds
 * the camera and HUD, and calls InitWorld, either directly or after an async level load. InitWorld
 * loads the level scripts, raises GamePreStart, marks the world running and calls StartFadeIn.
 * StartFadeIn may first show an ad or a remove-ads screen, whose callbacks call it again with
 * true. Most state is static so other code can reach it through World. Flags count how often each
 * number has fired. Update steps scripts even while paused, but SignalUpdate and the temple effect
 * only when time is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using EVDAFEN;

public class World : MonoBehaviour
{
    /// <summary>
    /// Distance past the camera window, in the same z units as windowPosZ, beyond which IsFrozen
    /// reports a position as frozen.
    /// </summary>
    public const float FreezeMargin = 600f;
    public const float DefrostMargin = 500f;
    public static Vessel vessel;
    public static CameraFollow cameraFollow;
    public static CameraManager CameraManager;
    public static ScriptManager ScriptManager;
    public static FreezeManager FreezeManager;
    public static Hud hud;
    public static SkillMeter skillMeter;
    public static DarknessEntity Darkness;

    public bool MatrixMode;
    public int AbyssLayer;
    public int TopmostLayer;
    public bool LoadLevelAtRuntime = false;

    public GameObject ShockwaveEntity;
    public GameObject ParticleEntity;

    public AudioClip SfxExpertMode;
    public AudioClip SfxIntro;
    
    AudioClip Music;

    public AudioClip[] MusicClips;

    /// <summary>
    /// Set in Awake and cleared in Dispose and OnDestroy; PlayMusic, LoadLevel and StartFadeIn
    /// dereference it, so they need a live World.
    /// </summary>
    public static World _world;
    private static CameraFade fade;

    /// <summary>
    /// Static and never cleared here, so a FlagSignal created by GetTrigger stays for the rest of
    /// the app's run, across levels.
    /// </summary>
    private static Dictionary<int, FlagSignal> FlagSignals = new Dictionary<int, FlagSignal>();
    /// <summary>
    /// Maps a flag number to how many times TriggerFlag has fired it, stored as a boxed int; Awake
    /// replaces it with an empty table on each level.
    /// </summary>
    private static Hashtable Flags;
    public static Shader distortionShader;
    public Shader DistortionShader;
    /// <summary>
    /// Awake sets this to null and AddLayer rebuilds it, so GetParallaxLayer and TopLayer need at
    /// least one AddLayer call after Awake before they can iterate it.
    /// </summary>
    private static List<ParallaxLayer> Layers;
    public static float startTime = 0f;
    public static bool isInMatrixMode = false;
    public static bool isEndOfMatrix = false;
    public static int levelNum = 1;
    public static int mapHeight = 1000;
    public static int lifeOrbsOnLevel = 0;
    public static event System.Action SignalUpdate;
    public static event System.Action<float> SignalDifficultyChanged;
    public static event System.Action SignalVesselDied;
    public static event System.Action GamePreStart;
    public static event System.Action OnDisableAlwaysAliveAndKeepaliveEntities;
    public int LevelNum = 1;

    /// <summary>
    /// Becomes true at the end of InitWorld; until then Update returns without doing anything.
    /// </summary>
    static bool _isRunning = false;

    private TempleEffect templeEffect;

    private ScreenWhiteOut screenWhiteOut;

    public int MapHeight = 1000;

    /// <summary>
    /// Written only by SetDifficultyTo, which keeps it at 0.8 or above.
    /// </summary>
    private static float _difficulty;

    public static float distortion = 0f;
    public static bool IsRestart = false;

    public static void Trigger(int pFlag, int pValue)
    {
        // Goes through GetTrigger, so triggering a flag that has no listener still creates and
        // stores a FlagSignal for it.
        GetTrigger(pFlag).Trigger(pValue);
    }

    public static FlagSignal GetTrigger(int pFlag)
    {
        FlagSignal res;
        if(!FlagSignals.TryGetValue(pFlag, out res))
        {
            res = new FlagSignal();
            FlagSignals.Add(pFlag, res);
        }
        
        return res;
    }

    public static void GamePreStartOnce(System.Action Callback)
    {
        // The handler is declared before it is assigned so the lambda can refer to itself. It
        // unsubscribes before running Callback, so Callback runs at most once, on the next
        // GamePreStart.
        System.Action handler = null;
        handler = ()=>
        {
            GamePreStart -= handler;
            Callback();
        };
        GamePreStart += handler;
    }

    public static bool IsRunning
    {
        get
        {
            return _isRunning;
        }
    }

    public static void ResetFlag(int pFlag)
    {
        // Setting the count back to 0 means the next TriggerFlag for this flag reaches count 1
        // again and reruns its script.
        Flags[pFlag] = 0;
    }

    public void AddMusicClip(string pMusicName)
    {
    }

    public static World GetWorldInstance()
    {
        GameObject obj = GameObject.Find("!World");

        if (obj == null)
        {
            Debug.LogWarning("!World not found");
            return null;
        }

        World instance = obj.GetComponent<World>();

        if (instance == null)
        {
            Debug.LogWarning("World behaviour not found in !World");
        }

        return instance;
    }

    void Awake()
    {        
        SolmeLioMetrics.StartLevel(LevelNum, UserSettings.I.expert);
        SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.Level_, LevelNum);
        SleepTimeoutManager.NeverSleep();

        Audio.ClearAllSounds();
        // Time stays frozen through loading; DoFadeIn therefore waits on realtimeSinceStartup,
        // because scaled time does not advance.
        Time.timeScale = 0;

        _world = this;
        lifeOrbsOnLevel = 0;
        levelNum = LevelNum;
        mapHeight = MapHeight;
        isInMatrixMode = MatrixMode;        
        distortionShader = DistortionShader;
        isEndOfMatrix = false;
        // Drops the previous level's layers; each ParallaxLayer registers again through AddLayer.
        Layers = null;

        CameraManager = gameObject.GetOrAddComponent<CameraManager>();
        Flags = new Hashtable();        
        skillMeter = new SkillMeter();
        if (screenWhiteOut == null)
        {
            screenWhiteOut = gameObject.AddComponent<ScreenWhiteOut>();
        }

        FreezeManager = gameObject.GetOrAddComponent<FreezeManager>();

        // Finds both objects by exact name; if "Main Camera" or "Hud" is missing, the chained
        // GetComponent call fails here.
        cameraFollow = GameObject.Find("Main Camera").GetComponent<CameraFollow>();
        cameraFollow.camera.enabled = false;
        hud = GameObject.Find("Hud").GetComponent<Hud>();
        hud.ShowHudIcons(false);

        // Watches flag 95 and calls GameCompleted when its condition changes; Dispose removes this
        // subscription.
        _flagEndGame = new FlagConditionChanged(95);
        _flagEndGame.Callback += GameCompleted;

        // With a runtime load, InitWorld waits for the async load to finish, and the layer numbers
        // are copied from the loaded level first.
        if (LoadLevelAtRuntime)
        {
            LevelEP2Runtime levelRunning = new LevelEP2Runtime();
            StartCoroutine(levelRunning.LoadAsync(this, LevelNum, () => {
                TopmostLayer = levelRunning.TopmostLayer;
                AbyssLayer = levelRunning.AbyssLayer;
                InitWorld();
            }));
        } else {
            InitWorld();
        }
    }

    protected void InitWorld()
    {
        fade = gameObject.GetOrAddComponent<CameraFade>();
        // Keeps the screen covered in black until DoFadeIn fades it in.
        fade.SetScreenOverlayColor(Color.black);

        hud.ShowHudIcons(true);

        ScriptManager = new ScriptManager();
        ScriptLoader loader = new ScriptLoader(ScriptManager);
        loader.LoadScripts(LevelNum);

        // The loader is only needed while LoadScripts fills ScriptManager, so it is disposed at
        // once.
        loader.Dispose();
        
        cameraFollow.camera.enabled = true;
        // Base time for WorldTimeInSeconds and for the completion time recorded by
        // TriggerEndOfLevel.
        startTime = Time.time;
        templeEffect = new TempleEffect();
        // GamePreStart fires while _isRunning is still false, so its handlers run before the first
        // Update does any work.
        if(GamePreStart != null)
        {
            GamePreStart();
        }
        _isRunning = true;
        System.GC.Collect();

        StartFadeIn(false);
    }

    public static float WorldTimeInSeconds
    {
        get
        {
            return Time.time - startTime;
        }
    }
    
    /// <summary>
    /// Passed to ChartBoost.ShowAd as its completion callback. It prepares the next ad for this
    /// level, then calls StartFadeIn(true) so the ad decision is skipped.
    /// </summary>
    void ChartBoostWasViewed()
    {
        Debug.Log("ChartBoostWasViewed");        
        SolmeLioAds.ReportHaveSeenAd();
        SolmeLioAds.PrepareChartBoostAds(levelNum);
        StartFadeIn(true);
    }

    void VungleWasViewed()
    {
        // Unsubscribes first, so a later Vungle ad does not call back into this World again.
        SolmeLioAds.Vungle.AdEnd -= VungleWasViewed;
        SolmeLioAds.ReportHaveSeenAd();
        Debug.Log("VungleWasViewed");        
        StartFadeIn(true);
    }

    void RemoveAdsWasViewed()
    {
        // Unsubscribes and hides the remove-ads screen, then continues the fade-in with the ad
        // step skipped.
        Hud._removeAdsScreen.EventPlay -= RemoveAdsWasViewed;
        Hud._removeAdsScreen.gameObject.SetActive(false);
        Debug.Log("RemoveAdsWasViewed");
        StartFadeIn(true);        
    }

    public void StartFadeIn(bool HasSeenAdThisTime = false)
    {
        // Paying users, and calls that come from an ad callback, skip the ad decision. For
        // example, a non-paying user who gets ShowAdForced while a Vungle video is available sees
        // that video and returns here through VungleWasViewed with true.
        if (UserSettings.I.GetIsPayingUser() == false && HasSeenAdThisTime == false)
        {
            SolmeLioAds.AdAction action = SolmeLioAds.GetShowAdBeforePlayingLevel(LevelNum);
            Debug.Log("Try " + action + " level " + LevelNum + " highest: " + UserSettings.I.GetHighestPlayedLevel(LevelPack.Original) + " : " + UserSettings.I.GetHighestPlayedLevel(LevelPack.Extended));

            switch (action)
            {
                case SolmeLioAds.AdAction.ShowAdSkippable:
                case SolmeLioAds.AdAction.ShowAdForced:
                    UserSettings.I.SetHighestPlayedLevel(LevelNum);
                    // Vungle is tried before ChartBoost. If neither has an ad, the break falls
                    // through to the normal fade-in below.
                    if (SolmeLioAds.Vungle.isVideoAvailable())
                    {
                        if (action == SolmeLioAds.AdAction.ShowAdSkippable) {
                            SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.InterstitialAd);
                        } else {
                            SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.ForcedAd);
                        }
                        SolmeLioAds.ReportAboutToSeeAd();
                        SolmeLioMetrics.ShowAd(SolmeLioMetrics.AdType.Vungle);
                        SolmeLioAds.Vungle.AdEnd += VungleWasViewed;
                        // The argument is true only for the skippable case.
                        SolmeLioAds.Vungle.displayIncentivizedAdvert(action == SolmeLioAds.AdAction.ShowAdSkippable);
                        return;
                    }
                    else if (SolmeLioAds.ChartBoost.HasPreparedAd(SolmeLioAds.BeforeNewLevel, EVDAFEN.AdManager.AdType.Interstitial))
                    {
                        if (action == SolmeLioAds.AdAction.ShowAdSkippable) {
                            SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.InterstitialAd);
                        } else {
                            SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.ForcedAd);
                        }
                        SolmeLioAds.ReportAboutToSeeAd();
                        SolmeLioMetrics.ShowAd(SolmeLioMetrics.AdType.ChartBoost);
                        SolmeLioAds.ChartBoost.ShowAd(SolmeLioAds.BeforeNewLevel, EVDAFEN.AdManager.AdType.Interstitial, ChartBoostWasViewed);
                        return;
                    } else {
                        Debug.Log("There was no ChartBoost ad to show " + SolmeLioAds.ChartBoost);
                    }
                    break;
                // Pauses the HUD, disables the pause menu and shows the remove-ads screen; play
                // resumes through RemoveAdsWasViewed.
                case SolmeLioAds.AdAction.ShowRemoveAds:
                    fade.FadeIn(0.5f);
                    hud.Pause();
                    Hud.disablePauseMenu();
                    UserSettings.I.SetHighestPlayedLevel(LevelNum);
                    Hud._removeAdsScreen.EventPlay += RemoveAdsWasViewed;
                    Hud._removeAdsScreen.ShowRemoveAdsScreen(true);
                    return;
            }
        }

        UserSettings.I.SetHighestPlayedLevel(LevelNum);
        // Only the first call that gets this far plays music and starts DoFadeIn; later calls
        // still update the highest played level.
        if(_startedFadeIn)
        {
            return;
        }
        _startedFadeIn = true;
        // Music is set only by PlayMusic(string), so there is no music here unless a clip was
        // chosen by name before this point.
        if(_world.Music != null)
        {
            PlayMusic();
        }
        StartCoroutine(DoFadeIn());
    }

    private System.Collections.IEnumerator DoFadeIn()
    {
        // Counts the mesh renderers whose shared material has a main texture, reading each
        // texture's width, and logs the count.
        MeshRenderer[] list = FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];
        int tex = 0;
        foreach (MeshRenderer m in list)
        {
            if (m != null && m.sharedMaterial != null && m.sharedMaterial.mainTexture != null)
            {
                int tw = m.sharedMaterial.mainTexture.width;
                tex++;
            }
        }
        Debug.Log("Accessed textures: " + tex);
        fade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 1f));
        // Waits one second of real time, because Time.timeScale is still 0 and scaled time would
        // not move.
        float t = Time.realtimeSinceStartup + 1f;
        while (t > Time.realtimeSinceStartup)
        {
            yield return 0;
        }
        hud.onResumeGame();
        skillMeter.Init();
        t = Time.realtimeSinceStartup;
        while (t > Time.realtimeSinceStartup)
        {
            yield return 0;
        }
        if (UserSettings.I.expert)
        {
            Invoke("ShowExpertMode", 1.33f);
        }
        // The intro sound is scheduled on every level except level 1.
        if (levelNum != 1)
        {
            Invoke("PlayIntro", 1.15f);
        }
        // Subscribes before starting the fade so that OnFadeInComplete disables the fade component
        // once the fade has run.
        fade.FadeComplete += OnFadeInComplete;
        fade.FadeIn(1f);
        ScriptManager.RunScript("intro", IsRestart);
    }

    bool _startedFadeIn;

    FlagConditionChanged _flagEndGame;

    /// <summary>
    /// Sets the credits scene to open at its end-of-game state, then fades out over half a second
    /// and loads it.
    /// </summary>
    public static void GameCompleted()
    {
        Credits.GoToEndOfGame = true;
        LoadLevel("Credits", 0.5f);
    }

    public static float Difficulty
    {
        get
        {
            return _difficulty;
        }
    }

    /// <summary>
    /// Sweeps a capsule of radius shockWaveDistance whose ends are 512+d and 250 above the
    /// position, along (0, -512+d, 0). For d = 100 the ends are at +612 and +350 and the direction
    /// is (0, -412, 0). The game object of each hit is collected.
    /// </summary>
    public static List<GameObject> FindEntitiesCloseToMaxDistance(Vector3 position, float shockWaveDistance)
    {
        List<GameObject> allEntitiesInRange = new List<GameObject>();
        Vector3 from = position + new Vector3(0f, 512f + shockWaveDistance, 0f);
        Vector3 to = position + new Vector3(0f, 250f, 0f);
        Vector3 direction = new Vector3(0f, -512f + shockWaveDistance, 0f);
        RaycastHit[] upHitList = Physics.CapsuleCastAll(from, to, shockWaveDistance, direction);
        foreach (RaycastHit upHit in upHitList)
        {
            allEntitiesInRange.Add(upHit.transform.gameObject);
        }
        return allEntitiesInRange;
    }

    /// <summary>
    /// Returns x and z relative to the camera window position; y is dropped.
    /// </summary>
    public static Vector2 ToScreenCoords(Vector3 position)
    {
        return new Vector2(position.x - cameraFollow.windowPosX, position.z - cameraFollow.windowPosZ);
    }

    /// <summary>
    /// Linear search that returns the first layer whose layerIndex matches, or null.
    /// </summary>
    public static ParallaxLayer GetParallaxLayer(int index)
    {
        foreach (ParallaxLayer l in Layers)
        {
            if (l.layerIndex == index) 
            {
                return l;
            }
        }

        return null;
    }

    /// <summary>
    /// Detaches the end-game flag and clears the static references, so they no longer point at this
    /// level's objects after it is destroyed.
    /// </summary>
    void Dispose()
    {
        if (_flagEndGame != null)
        {
            _flagEndGame.Callback -= GameCompleted;
            _flagEndGame.Dispose();
            _flagEndGame = null;
        }
        cameraFollow = null;
        skillMeter = null;
        _world = null;
        vessel = null;
        hud = null;
    }

    /// <summary>
    /// Picks the layer with the greatest world y; on ties the earlier one wins, and an empty list
    /// gives null.
    /// </summary>
    public static ParallaxLayer TopLayer
    {
        get
        {
            ParallaxLayer pTopLayer = null;
            foreach (ParallaxLayer l in Layers)
            {
                if (pTopLayer == null || l.transform.position.y > pTopLayer.transform.position.y)
                {
                    pTopLayer = l;
                }
            }

            return pTopLayer;
        }
    }

    /// <summary>
    /// Tests the entity's bounds, or its position if it has no collider, against a box 320 wide and
    /// 480 tall centred on the window position. For example, with windowPosZ 1000 an entity whose
    /// bounds start at z 1230 passes the top test, because 1240 is not below 1230.
    /// </summary>
    public static bool EntityWithinScreen(Entity entity)
    {
        Vector3 top = entity.transform.position;
        Vector3 bottom = top;

        if (entity.collider != null)
        {
            top = entity.collider.bounds.min;
            bottom = entity.collider.bounds.max;
        }

        if (cameraFollow.windowPosZ + 240 < top.z)
        {
            return false;
        }
        if (cameraFollow.windowPosZ - 240 > bottom.z)
        {
            return false;
        }
        if (cameraFollow.windowPosX - 160 > bottom.x)
        {
            return false;
        }
        if (cameraFollow.windowPosX + 160 < top.x)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Creates the list on first use after Awake has reset it.
    /// </summary>
    public static void AddLayer(ParallaxLayer pLayer)
    {
        if (Layers == null)
        {
            Layers = new List<ParallaxLayer>();
        }

        Layers.Add(pLayer);
    }

    /// <summary>
    /// Allocates 1024 byte arrays of 1024 bytes each, about 1 MiB in total, and drops every
    /// reference straight away, so all of it becomes garbage.
    /// </summary>
    private void CGFix()
    {
        object[] useless = new object[1024];
        for (int i = 0; i < 1024; i++)
        {
            useless[i] = new byte[1024];
        }
        useless = null;
    }

    /// <summary>
    /// Unsubscribes and disables the component, so the overlay stops drawing once the fade-in has
    /// finished.
    /// </summary>
    private void OnFadeInComplete()
    {        
        fade.FadeComplete -= OnFadeInComplete;
        fade.enabled = false;
    }
	
	private static void PlayMusic()
	{
		Audio.ChangeMusicWithFade(_world.Music, 0.6f, 1f, true);
	}
    /// <summary>
    /// Sets _world.Music to the clip that matches the name, which can be null, and plays it looped.
    /// Any repeatCount other than -1 only logs a warning.
    /// </summary>
    public static void PlayMusic(string name, int repeatCount = -1)
    {
        _world.Music = _world.GetMusicClip(name); 
        if(repeatCount != -1)
        {
            Debug.LogWarning("PlayMusic with repeatCount " + repeatCount + " not implemented, looping forever...");
        }
        PlayMusic();
    }

    /// <summary>
    /// Returns the first non-null clip whose name matches exactly, or null if there is none or
    /// MusicClips is null.
    /// </summary>
    public AudioClip GetMusicClip(string name)
    {
        if(MusicClips == null)
        {
            return null;
        }

        foreach(AudioClip c in MusicClips)
        {
            if(c != null && c.name == name)
            {
                return c;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Does nothing while music is muted; if Audio cannot resume the current track, it starts the
    /// stored Music again.
    /// </summary>
    public static void ResumeMusic()
    {
        if(Audio.IsMusicMuted)
        {
            return;
        }
        if(!Audio.ResumeMusic(1.5f, -1f))
        {
            PlayMusic();
        }
    }

    void OnDestroy()
    {
        Dispose();
        _world = null;
    }

    /// <summary>
    /// Each call adds a new CameraFade, starting transparent, and stores the level name. When the
    /// fade-out finishes, DoLoadLevel loads that level.
    /// </summary>
    public static void LoadLevel(string levelName, float fadeTime)
    {
        CameraFade fade = _world.gameObject.AddComponent<CameraFade>();
        fade.SetScreenOverlayColor(new Color(0f, 0f, 0f, 0f));
        if (fade == null)
        {
            Debug.Log("World.LoadLevel Fade == null ");
            StubLoader.LoadLevel(levelName);
            return;
        }
        StubLoader.LevelToLoad = levelName;
        fade.enabled = true;
        fade.FadeComplete += DoLoadLevel;
        fade.FadeOut(fadeTime);
    }

    /// <summary>
    /// Any CameraFade on the World that is still fading is forced to opaque black, so the screen
    /// stays black while the stored level loads.
    /// </summary>
    private static void DoLoadLevel()
    {
        if (_world != null)
        {
            CameraFade[] allFades = _world.GetComponentsInChildren<CameraFade>();
            foreach (CameraFade f in allFades)
            {
                if (f.IsFading)
                {
                    f.SetScreenOverlayColor(new Color(0f, 0f, 0f, 1f));
                }
            }
        }
        StubLoader.LoadLevel(StubLoader.LevelToLoad);
    }

    private void PlayIntro()
    {
        Audio.Play("intro", SfxIntro);
    }

    public static void RegisterLifeOrb()
    {
        lifeOrbsOnLevel++;        
    }

    private void ShowExpertMode()
    {
        hud.ShowMessage(Language.Get("EXPERT MODE!"), true);
        Audio.Play("expertmode", SfxExpertMode, vessel.transform);
    }

    /// <summary>
    /// ScriptManager.Update runs whenever the world is running, even with timeScale 0; the signals
    /// and the temple effect wait until time runs.
    /// </summary>
    void Update()
    {
        if (!IsRunning)
        {
            return;
        }
        ScriptManager.Update();

        if (Time.timeScale == 0f)
        {
            return;
        }        

        if (SignalUpdate != null)
        {
            SignalUpdate();
        }

        if(templeEffect != null)
        {
            templeEffect.Update();
        }
    }

    /// <summary>
    /// True once the object's lower edge (z - height) is below the top of the window (windowPosZ +
    /// 480) plus a 40 margin. For example, windowPosZ 0, z 600 and height 100 gives 500 &lt; 520,
    /// so true.
    /// </summary>
    public static bool IsAboutToShowOnScreen(float z, float height)
    {
        if (cameraFollow == null)
        {
            return false;
        }
        return z - height < cameraFollow.windowPosZ + 480f + 40f;
    }

    /// <summary>
    /// The stored value is clamped but listeners get the raw argument. For example, d = 0.5 makes
    /// Difficulty 0.8, while SignalDifficultyChanged receives 0.5.
    /// </summary>
    public static void SetDifficultyTo(float d)
    {
        _difficulty = Mathf.Max(d, 0.8f);
        if(SignalDifficultyChanged != null)
        {
            SignalDifficultyChanged(d);
        }
    }

    /// <summary>
    /// Copies the level's time, orb and loss stats into LevelCompleteScreen.Result, so vessel must
    /// be set. It then fades out the music and loads the level-complete scene.
    /// </summary>
    public static void TriggerEndOfLevel()
    {
        SolmeLioMetrics.EndLevel(levelNum, UserSettings.I.expert);
        LevelCompleteScreen.Result.CompletionTime = Time.time - World.startTime;
        LevelCompleteScreen.Result.LevelNum = World.levelNum;
        LevelCompleteScreen.Result.OrbsOnLevel = lifeOrbsOnLevel;
        LevelCompleteScreen.Result.PlayerLostShields = vessel.ShieldsLostOnThisLevel;
        LevelCompleteScreen.Result.PlayerLivesLost = vessel.LivesLostOnThisLevel;
        LevelCompleteScreen.Result.OrbsCollected = vessel.OrbsCollectedOnThisLevel;
        LevelCompleteScreen.Result.Expert = UserSettings.I.expert;
        Audio.StopMusic(1.5f);
        LoadLevel("LevelComplete", 0.5f);
    }

    /// <summary>
    /// Flag 0 is ignored, and flag -1 ends the level but is still counted. Only the first firing
    /// runs the script with that number; every firing notifies the FlagSignal with the new count.
    /// For example, firing flag 7 twice runs script 7 once, then sends Trigger(7, 1) and Trigger(7,
    /// 2).
    /// </summary>
    public static void TriggerFlag(int flag)
    {
        if (flag == 0)
        {
            return;
        }

        if (flag == -1)
        {
            TriggerEndOfLevel();
        }
        
        if(Flags.ContainsKey(flag) == false) {
            Flags[flag] = 0;
        }

        int count = ((int)Flags[flag]) + 1;
        Flags[flag] = count;
            
        if(count == 1) {
            ScriptManager.RunScriptNumber(flag);
        }
        Trigger(flag, count);

    }

	/// <summary>
	/// A position is frozen when it lies more than FreezeMargin above the window top (windowPosZ +
	/// 480) or below windowPosZ. For example, with windowPosZ 1000 that means z &gt; 2080 or z &lt;
	/// 400.
	/// </summary>
	public static bool IsFrozen(float z)
	{
		if (z > cameraFollow.windowPosZ + 480f + World.FreezeMargin)
		{
			return true;
		}
		if (z < cameraFollow.windowPosZ - World.FreezeMargin)
		{
			return true;
		}
		return false;
	}

    public static void TriggerVesselDied()
    {
        if(SignalVesselDied != null)
        {
            SignalVesselDied();
        }
    }

    public static void DisableAlwaysAliveAndKeepaliveEntities()
    {
        if(OnDisableAlwaysAliveAndKeepaliveEntities != null)
        {
            OnDisableAlwaysAliveAndKeepaliveEntities();
        }
    }

    /// <summary>
    /// Logs a warning instead of failing when no layer has that index.
    /// </summary>
    public static void SetLayerEnabled(int pLayer, bool pEnabled)
    {
        ParallaxLayer layer = World.GetParallaxLayer(pLayer);
        if(layer != null)
        {
            layer.Enabled = pEnabled;
        } else {
            Debug.LogWarning("Can't find layer " + pLayer);
        }
    }

    /// <summary>
    /// templeEffect is created in InitWorld, so this needs InitWorld to have run.
    /// </summary>
    public bool IsTempleEffectActive()
    {
        return templeEffect.IsActive();
    }
}
