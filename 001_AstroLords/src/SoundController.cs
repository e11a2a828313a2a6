/*
 * Plays background music and sound effects for the game client from a single persistent instance.
 * Music is driven by polling: Update calls PlayBackgroundMusic every frame, and because music
 * sources never loop, a new random track from the current environment's pack starts whenever the
 * previous one ends. Scene changes fade the current track out and rebuild the music source, while
 * the login scene uses a fixed theme from Resources instead of the server-sent packs. Effects are
 * short-lived GameObjects tracked in SoundModel.ActiveAudioSources and destroyed by Update once
 * they stop, and the Set/Remove methods hook the controller's handlers to gameplay event sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Observers;
using AstroLords.Domain;

public class SoundController : MonoBehaviour, IObserver
{
	/// <summary>
	/// Volume change applied once per frame during fades; fading from 0 to 1.0 takes about 100
	/// frames.
	/// </summary>
	private const float _volumeGainWhileCrossFade = 0.01f;
	//----------------------------------------------------------------------------------------------
	[HideInInspector]
	public static SoundController Instance;
	/// <summary>
	/// Starts true, so no effects and no non-login music play until ParseStatus receives a nonzero
	/// status.
	/// </summary>
	[HideInInspector]
	private bool _soundConfigStopped = true;
	/// <summary>
	/// Raised once a fade-in reaches the target music volume.
	/// </summary>
	public event System.Action OnSounPlay;
	//----------------------------------------------------------------------------------------------
	private AudioSource _musicAudioSource = null;
	/// <summary>
	/// Assigned only by TryPlayMusic; set to null by StopMusicInstantly, which makes any running
	/// fade coroutine exit.
	/// </summary>
	private AudioClip _currAudioClip = null;
	private AudioClip _nextAudioClip = null;

	/// <summary>
	/// Clip most recently chosen for the music source; PlayMusic checks it and reassigns it before
	/// playing.
	/// </summary>
	private AudioClip _musicAudioClip = null;
	//----------------------------------------------------------------------------------------------
	private CommandData _soundConfig;
	private List<string> _musicRequestsList = null;


	/// <summary>
	/// Stops active sound effects and blocks further playback until a new config arrives with a
	/// nonzero status. Does nothing if no instance exists yet.
	/// </summary>
	public static void Reset()
	{
		if (Instance == null)
			return;

		// This does not touch the music source; only effects in ActiveAudioSources are stopped.
		Instance.StopAllSounds();
		Instance._soundConfigStopped = true;
	}

	/// <summary>
	/// Keeps a single instance: a second controller destroys its own GameObject and returns before
	/// subscribing to scene loads.
	/// </summary>
	public void Awake()
	{
		// Start new instance
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		
		SoundModel.InitInstance();
		BaseClient.DontDestroyOnLoad(gameObject, false);

		// Each scene load triggers a fade-out followed by a fresh music start.
		Scene.OnSceneLoad += OnSceneChanged;
	}

	public void Start()
	{
		// Volumes are loaded before the login music starts, so the AudioSource created by
		// TryPlayMusic receives the saved volume.
		LoadMusicParams();
		LoadSoundParams();

		// Subscribe for sound seeting change in menu
		SoundModel.Instance.AddObserver(Instance);
		Instance.SetAdvisorNotificationSoundSource(AdvisorNotificationController.Instance);

		PlayMusicOnLogin();
	}

	public void Update()
	{
		// Cleanup runs before the music check. Together they are the per-frame housekeeping:
		// finished effects are destroyed, and a finished music track is replaced with a new random
		// one.
		RemoveUnusedSounds();

		PlayBackgroundMusic();
	}

	private void OnSceneChanged(string scene)
	{
		// Run as a coroutine so the fade-out can span several frames before the new music starts.
		StartCoroutine(StartFadingOutInMusicOnSceneChange());
	}

	private IEnumerator StartFadingOutInMusicOnSceneChange()
	{
		// A running fade-in is stopped first so that it does not work against the fade-out.
		StopCoroutine("PlayMusic");
		// Waits until the fade-out has lowered the volume to zero, or until the music source has
		// been cleared.
		yield return StartCoroutine(StopBackgroundMusic());

		TryPlayMusic();
	}

	public void PlayBackgroundMusicForBattleOrArena()
	{
		TryPlayMusic();
	}
	
	private void PlayMusicOnLogin()
	{
		TryPlayMusic();
	}


	/// <summary>
	/// Replaces the music AudioSource with a fresh one and starts the music for the current scene.
	/// Every path that starts music goes through here.
	/// </summary>
	private void TryPlayMusic()
	{
		DebugLog("TryPlayMusic called");
		StopCoroutine("CheckIfMusicFinished");

		// The old component is destroyed rather than reused. Destroy takes effect at the end of
		// the frame, so the old and new sources exist together briefly.
		AudioSource tempMusicAudioSource = gameObject.GetComponent<AudioSource>();
		if (tempMusicAudioSource != null)
		{
			Destroy(tempMusicAudioSource);
		}
		DebugLog("TryPlayMusic called2");

		_musicAudioSource = gameObject.AddComponent<AudioSource>();
		// Looping is off on purpose: when a track ends, isPlaying becomes false and the next
		// Update picks another random track.
		_musicAudioSource.loop = false;
		_musicAudioSource.volume = SoundModel.Instance.MusicVolume;
		DebugLog("TryPlayMusic called3, volume = " + SoundModel.Instance.MusicVolume.ToString());

		// The login scene bypasses the server-sent music packs and the _soundConfigStopped check.
		if (Scene.CurrentScene != "login")
		{
			PlayBackgroundMusic();
		} else
		{
			PlayBackgroundMusicForLoginScene();
		}
	}

	private void LoadMusicParams()
	{
		LoadMusicVolume();
	}

	private void LoadMusicVolume()
	{
		// Mute overrides the slider, so a muted player always gets music volume 0.
		SoundModel.Instance.MusicVolume = (GraphicsSettingBehaviour.Mute) ? 0.0f : GraphicsSettingBehaviour.MusicVolume;
		DebugLog("Music volume loaded " + SoundModel.Instance.MusicVolume.ToString());
	}

	private void UpdateMusicParams()
	{
		UpdateMusicVolume();
	}

	private void UpdateMusicVolume()
	{
		// Skips the update while no music source exists or no clip has been assigned yet;
		// PlayMusic applies the volume when it fades in.
		if (_musicAudioSource == null)
			return;

		if (_musicAudioSource.clip == null)
			return;

		_musicAudioSource.volume = SoundModel.Instance.MusicVolume;
		DebugLog("Setting music volume to: " + SoundModel.Instance.MusicVolume, LogType.Log);
	}
	//----------------------------------------------------------------------------------------------

	private void PlayBackgroundMusicForLoginScene()
	{
		// The login theme comes from Resources, not from an asset bundle, so it can play before
		// any sound config has arrived.
		AudioClip clip = Resources.Load("LoginTheme") as AudioClip;
		if (clip != null)
		{
			DebugLog("LoadMusicClipFromBundleForScene called3");
			_musicAudioClip = clip;
			_musicAudioSource.clip = _musicAudioClip;
			StartCoroutine("PlayMusic");
		}
		else
		{
			DebugLog("Error while loading music clip from music bundle for scene: ");
		}
	}

	/// <summary>
	/// Clearing _musicAudioSource makes running PlayMusic or StopBackgroundMusic loops exit on
	/// their next frame.
	/// </summary>
	public void StopMusicInstantly()
	{
		_musicAudioClip = null;
		if (_musicAudioSource != null)
		{
			_musicAudioSource.Stop();
			_musicAudioSource = null;
		}
	}

	/// <summary>
	/// Starts a new random track for the current environment when the music source exists but is
	/// idle. It is safe to call every frame: each guard returns early. Outside the login scene,
	/// nothing plays until a config with a nonzero status has arrived.
	/// </summary>
	public void PlayBackgroundMusic()
	{
		if (_soundConfigStopped && Scene.CurrentScene != "login")
		{
			return;
		}

		if (_musicAudioSource == null)
		{
			return;
		}

		if (_musicAudioSource.isPlaying)
		{
			return;
		}

		// The environment key must match a scene name sent in the MusicPacks config, for example
		// "battle" or "base".
		string currentEnvironment = GetCurrMusicEnvironment();

		if (SoundModel.Instance.MusicPacksDic.ContainsKey(currentEnvironment))
		{
			DebugLog("PlayBackgroundMusic called5");
			SoundModel.MusicPackInfo musicPackInfo = SoundModel.Instance.MusicPacksDic[currentEnvironment];
			DebugLog("PlayBackgroundMusic called6");

			// A true result means the pack cannot supply a track, so nothing is started.
			if (CheckMusicClip(musicPackInfo))
			{
				return;
			}

			DebugLog("PlayBackgroundMusic called7");

			// StartCoroutine runs the loader and PlayMusic synchronously up to their first yield,
			// so Play() is called before this returns and the next Update sees isPlaying as true.
			// If loading fails, nothing plays and the next Update tries again with a new random
			// pick.
			StartCoroutine(LoadMusicClipFromBundleForCurrEnvironment(currentEnvironment));
		}
		else
		{
			DebugLog("There is no music for current scene in configSound", LogType.Warning);
			return;
		}
	}

	/// <summary>
	/// The fight scene has two music sets: "battle" once BattleClient.BattleEntered is true,
	/// "arena" otherwise. Every other scene uses its own name.
	/// </summary>
	private string GetCurrMusicEnvironment()
	{
		if (Scene.CurrentSceneName == "fight")
		{
			if (BattleClient.BattleEntered)
				return "battle";
			else
				return "arena";
		}
		else
		{
			return Scene.CurrentSceneName;
		}
	}

	/// <summary>
	/// Picks a random track from the environment's pack, loads it from that environment's asset
	/// bundle and starts the fade-in. All of the work happens before the single yield break.
	/// </summary>
	private IEnumerator LoadMusicClipFromBundleForCurrEnvironment(string currentEnvironment)
	{
		DebugLog("LoadMusicClipFromBundleForCurrEnvironment called");
		SoundModel.MusicPackInfo musicPackInfo = SoundModel.Instance.MusicPacksDic[currentEnvironment];
		if (musicPackInfo == null)
		{
			yield break;
		}

		// The int overload of Random.Range excludes the upper bound, so with 3 tracks the index is
		// 0, 1 or 2. CheckMusicClip has already ruled out an empty list.
		int randomMusicIndex = Random.Range(0, musicPackInfo.AudioClipNames.Count);
		string musicName = musicPackInfo.AudioClipNames[randomMusicIndex];

		DebugLog("Trying to play music name: " + musicName + " for scene: " + currentEnvironment);

		string assetBundleName = null;
		// Environments not listed here keep a null bundle name.
		switch (currentEnvironment)
		{
			case "base":
				assetBundleName = "MusicBase";
				break;
			case "hangar":
				assetBundleName = "MusicHangar";
				break;
			case "arena":
				assetBundleName = "MusicArena";
				break;
			case "battle":
				assetBundleName = "MusicBattle";
				break;
			case "oortCloud":
				assetBundleName = "MusicOortCloud";
				break;
		}

		DebugLog("LoadMusicClipFromBundleForScene called2");
		// Asset path example: environment "base" and track "theme1" give "Music/base/theme1" in
		// bundle "MusicBase".
		AudioClip clip = DLC.Load(string.Format("Music/{0}/{1}", currentEnvironment, musicName), assetBundleName) as AudioClip;
		if (clip != null)
		{
			DebugLog("LoadMusicClipFromBundleForScene called3");
			_musicAudioClip = clip;
			_musicAudioSource.clip = _musicAudioClip;
			StartCoroutine("PlayMusic");
		} else
		{
			DebugLog("Error while loading music clip from music bundle for scene: " + musicPackInfo.SceneName, LogType.Log);
		}

		yield break;
	}

	/// <summary>
	/// Starts the assigned clip at volume 0 and raises the volume by 0.01 per frame until it
	/// reaches SoundModel.MusicVolume. For example, a target of 0.5 takes about 50 frames. With a
	/// target of 0, the loop ends after the first check.
	/// </summary>
	private IEnumerator PlayMusic()
	{
		DebugLog("PlayMusic called");
		if ((_musicAudioSource != null) && (_musicAudioSource.clip != null) && (_musicAudioClip != null))
		{
			DebugLog("PlayMusic called2");
			_musicAudioSource.clip = _musicAudioClip;
			_musicAudioSource.volume = 0.0f;
			_musicAudioSource.Play();
			DebugLog("PlayMusic called3");

			while (true)
			{
				// The source is cleared when StopMusicInstantly runs during the fade, and this
				// fade then stops adjusting it.
				if (_musicAudioSource == null)
				{
					// While audio source was null means that another track started to play, exiting current fading
					DebugLog("PlayMusic failed, _musicAudioSource = null");
					yield break;
				}
				
				if (_musicAudioSource.volume >= SoundModel.Instance.MusicVolume)
				{
					break;
				}
				
				_musicAudioSource.volume += _volumeGainWhileCrossFade;
				DebugLog("Fade in music finished1, volume = " + _musicAudioSource.volume.ToString());
				
				yield return new WaitForEndOfFrame();
			}

			DebugLog("Fade in music finished2, volume = " + _musicAudioSource.volume.ToString());

			// Listeners are notified only after a completed fade-in, not when the fade is cut
			// short.
			if (OnSounPlay != null)
			{
				OnSounPlay();
			}
			else
			{
				DebugLog("OnSounPlay not set", LogType.Log);
			}
		}
		else
		{
			DebugLog("Background music was not loaded", LogType.Error);
		}
	}

	private IEnumerator CheckIfMusicFinished()
	{
		yield break;
	}

	/// <summary>
	/// Returns true when the pack has no usable track, that is, when the pack is null, its name
	/// list is null, or the list is empty. Callers treat true as "do not play".
	/// </summary>
	private bool CheckMusicClip(SoundModel.MusicPackInfo musicPackInfo)
	{
		DebugLog("CheckMusicClip called");

		if (musicPackInfo == null)
		{
			DebugLog("Music pack was not loaded for current scene", LogType.Warning);
			return true;
		}

		if (musicPackInfo.AudioClipNames == null)
		{
			DebugLog("Music tracks was not initialized for current scene", LogType.Warning);
			return true;
		}

		if (musicPackInfo.AudioClipNames.Count < 1)
		{
			DebugLog("Music tracks was not added for current scene", LogType.Warning);
			return true;
		}
		
		return false;
	}
	//----------------------------------------------------------------------------------------------

	public void StopSoundAndMusic()
	{
		StopAllSounds();
	}

	/// <summary>
	/// Lowers the music volume by 0.01 per frame until it reaches zero. From 0.3 this takes about
	/// 30 frames. The source is not stopped here; TryPlayMusic destroys the whole component
	/// afterwards.
	/// </summary>
	private IEnumerator StopBackgroundMusic()
	{
		Debug.Log("StopBackgroundMusic called");

		// If there is no source or no clip, the coroutine ends at once, so the scene-change
		// sequence continues straight to TryPlayMusic.
		bool isMusicAudioSourceClipExist = (_musicAudioSource != null) && (_musicAudioSource.clip != null);
		if (isMusicAudioSourceClipExist)
		{
			DebugLog("StopBackgroundMusic called2");
			while (true)
			{
				if (_musicAudioSource == null)
				{
					DebugLog("_musicAudioSource == null");
					yield break;
				}

				if (_musicAudioSource.volume <= 0.0f)
				{
					DebugLog("volume == 0");
					yield break;
				}

				_musicAudioSource.volume -= _volumeGainWhileCrossFade;

				DebugLog("volume set to " + _musicAudioSource.volume.ToString());

				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			DebugLog("Can't stop music", LogType.Log);
		}
	}
	//----------------------------------------------------------------------------------------------

	private void LoadSoundParams()
	{
		LoadSoundVolume();
	}

	private void LoadSoundVolume()
	{
		// Same mute rule as music: mute forces the effect volume to 0 regardless of the slider.
		SoundModel.Instance.SoundVolume = (GraphicsSettingBehaviour.Mute) ? 0.0f : GraphicsSettingBehaviour.SoundVolume;
		DebugLog("Sound volume loaded, mute = " + SoundModel.Instance.SoundVolume.ToString());
	}

	//----------------------------------------------------------------------------------------------

	private void PlaySound(Vector3 soundPosition, string soundNameWithPath)
	{
		if (_soundConfigStopped)
		{
			return;
		}

		if (!DLC.CanLoad("Sound"))
		{
			DebugLog("Trying to play sound while preloading it, " + soundNameWithPath);
			return;
		}
		AudioClip clip = DLC.Load(soundNameWithPath, "Sound") as AudioClip;

		if (clip == null)
		{
			return;
		}

		GameObject go = new GameObject("SoundSource");
		go.transform.position = soundPosition;

		AudioSource audioSource = go.AddComponent<AudioSource>();
		audioSource.clip = clip;
		// The volume is read once here; settings changes later do not affect effects that are
		// already playing, because UpdateData only updates music.
		audioSource.volume = SoundModel.Instance.SoundVolume;

		if (audioSource.clip == null)
		{
			return;
		}

		audioSource.Play();
		// Registering the object is what lets RemoveUnusedSounds destroy it after playback ends.
		SoundModel.Instance.ActiveAudioSources.Add(audioSource.gameObject);
	}

	/// <summary>
	/// The enum member name becomes the asset name, so SoundTypes.ship_hit loads "Sound/ship_hit".
	/// Renaming an enum member therefore requires renaming the asset.
	/// </summary>
	public void PlayGameSound(Vector3 soundPosition, SoundModel.SoundTypes soundName)
	{
		string soundPath = string.Format("Sound/{0}", System.Enum.GetName(typeof(SoundModel.SoundTypes), soundName));
		PlaySound(soundPosition, soundPath);
	}

	/// <summary>
	/// Uses the NGUI camera's position as the sound position.
	/// </summary>
	public void PlayGameSound(SoundModel.SoundTypes soundName)
	{
		PlayGameSound(UICamera.mainCamera.transform.position, soundName);
	}


	/// <summary>
	/// Clears the bits of flag from value. For example, value 0b0110 with flag 0b0010 gives 0b0100.
	/// </summary>
	private SoundModel.SoundTypes ClearFlag(SoundModel.SoundTypes value, SoundModel.SoundTypes flag)
	{
		return (SoundModel.SoundTypes)((int)value & ~((int)flag));
	}

//------------------------------------------------------------------------------------

	private void RemoveUnusedSounds()
	{
		// Objects are collected first and removed afterwards, because removing items from a List
		// during its own foreach throws.
		List<GameObject> goToRemove = new List<GameObject>();
		foreach (GameObject go in SoundModel.Instance.ActiveAudioSources)
		{
			// Destroyed GameObjects compare equal to null in Unity, so their stale entries are
			// dropped here.
			if (go == null)
			{
				goToRemove.Add(go);
				continue;
			}

			AudioSource source = go.GetComponent<AudioSource>();
			// Entries without an AudioSource component are left in the list.
			if (source != null)
			{
				if (!source.isPlaying)
				{
					goToRemove.Add(go);
				}
			}
		}

		foreach (GameObject go in goToRemove)
		{
			SoundModel.Instance.ActiveAudioSources.Remove(go);
			Destroy(go);
		}

		goToRemove.Clear();
	}

	public void PlayDoorLockedSound(Vector3 soundPosition)
	{
	}

	/// <summary>
	/// Stops the effects but leaves them in the list; on the next Update, RemoveUnusedSounds
	/// destroys them because they are no longer playing.
	/// </summary>
	private void StopAllSounds()
	{
		foreach (GameObject go in SoundModel.Instance.ActiveAudioSources)
		{
			AudioSource source = go.GetComponent<AudioSource>();
			if (source != null)
			{
				if (source.isPlaying)
				{
					source.Stop();
				}
			}
		}
	}

	/// <summary>
	/// The status must be parsed before the music, because ParseMusic ignores its data while sound
	/// is disabled.
	/// </summary>
	public void ParseSoundConfig(CommandData data)
	{
		_soundConfig = data;
		ParseStatus(data.GetInt("Status"));

		CommandData musicData = data.GetCommandData("MusicPacks");

		ParseMusic(musicData);
	}

	/// <summary>
	/// Only 0 disables sound; any other value enables it.
	/// </summary>
	public void ParseStatus(int status)
	{
		if (status == 0)
		{
			DebugLog("Sound disabled", LogType.Log);
			_soundConfigStopped = true;
		}
		else
		{
			_soundConfigStopped = false;
		}
	}

	private void RequestMusicForScene(string currentScene)
	{
	}

	/// <summary>
	/// Rebuilds the pack dictionary from scratch on every call, so packs from an earlier config do
	/// not survive. Each key of data is a scene name whose entry holds "URL" and "Music_tracks".
	/// </summary>
	public void ParseMusic(CommandData data)
	{
		if (_soundConfigStopped)
		{
			return;
		}

		SoundModel.Instance.MusicPacksDic = new Dictionary<string, SoundModel.MusicPackInfo>();
		_musicRequestsList = new List<string>();

		foreach (string sceneName in data.GetKeys())
		{
			CommandData sceneMusic = data.GetCommandData(sceneName);
			string bundelUrl = sceneMusic.GetString("URL");
			ArrayList tracks = sceneMusic.GetArray("Music_tracks");

			ParseMusicForScene(sceneName, bundelUrl, tracks);
		}
	}

	/// <summary>
	/// Each element of tracks is cast to CommandData by the foreach, and its "Name" becomes one
	/// entry in the pack's clip list. The pack is stored under sceneName, and Dictionary.Add throws
	/// if that name is already present.
	/// </summary>
	private void ParseMusicForScene(string sceneName, string bundeleUrl, ArrayList tracks)
	{
		List<string> audioClipNames = new List<string>();

		foreach (CommandData track in tracks)
		{
			string audioClipName = track.GetString("Name");
			audioClipNames.Add(audioClipName);
		}

		SoundModel.MusicPackInfo musicPackInfo = new SoundModel.MusicPackInfo(sceneName, audioClipNames, bundeleUrl);
		SoundModel.Instance.MusicPacksDic.Add(sceneName, musicPackInfo);
	}

	private IEnumerator LoadBundleForScene(string sceneName)
	{
		yield break;
	}

	private IEnumerator GetMusicClipsForScene(string sceneName, ArrayList tracks)
	{
		yield break;
	}

	public void ParseSound(CommandData data)
	{
		if (_soundConfigStopped)
		{
			return;
		}
	}

	//----------------------------------------------------------------------------------------------

	public void UpdateData(IObservable data)
	{
		UpdateMusicParams();
	}

	/// <summary>
	/// Shorthand that logs at LogType.Log.
	/// </summary>
	private void DebugLog(string message)
	{
		DebugLog(message, LogType.Log);
	}

	private void DebugLog(string message, LogType logType)
	{
	}

	/// <summary>
	/// Each call adds another set of handlers, so registering the same source twice plays every
	/// battle sound twice. Pair it with RemoveBattleSoundSource using the same instance.
	/// </summary>
	public void SetBattleSoundSource(IBattleSoundSource battleSoundsSource)
	{
		battleSoundsSource.OnShellShoot += OnShellShoot;
		battleSoundsSource.OnShipDestroyed += PlayShipExploded;
		battleSoundsSource.OnShipHPDamaged += PlayHPDamage;
		battleSoundsSource.OnShipShieldDamaged += PlayShieldDamage;
		battleSoundsSource.OnRespawn += PlayRespawn;
		battleSoundsSource.OnJoin += PlayShipJoined;
		battleSoundsSource.OnSurprizePicked += PlaySurprizePicked;
		battleSoundsSource.OnBlackHoleCreated += PlayblackHole;
		battleSoundsSource.OnConstructionCreated += HandleOnConstructionCreated;
		battleSoundsSource.OnStarbasePortalCreated += HandleOnStarbasePortalCreated;
		battleSoundsSource.OnBlackHoleActive += HandleOnBlackHoleActive;
		battleSoundsSource.OnStarbasePortalActive += HandleOnStarbasePortalActive;
	}

	

	/// <summary>
	/// A null source is ignored here, unlike the other Remove methods, which dereference their
	/// argument.
	/// </summary>
	public void RemoveBattleSoundSource(IBattleSoundSource battleSoundsSource)
	{
		if (battleSoundsSource == null)
			return;

		battleSoundsSource.OnShellShoot -= OnShellShoot;
		battleSoundsSource.OnShipDestroyed -= PlayShipExploded;
		battleSoundsSource.OnShipHPDamaged -= PlayHPDamage;
		battleSoundsSource.OnShipShieldDamaged -= PlayShieldDamage;
		battleSoundsSource.OnRespawn -= PlayRespawn;
		battleSoundsSource.OnJoin -= PlayShipJoined;
		battleSoundsSource.OnSurprizePicked -= PlaySurprizePicked;
		battleSoundsSource.OnBlackHoleCreated -= PlayblackHole;
		battleSoundsSource.OnConstructionCreated -= HandleOnConstructionCreated;
		battleSoundsSource.OnStarbasePortalCreated -= HandleOnStarbasePortalCreated;
		battleSoundsSource.OnBlackHoleActive -= HandleOnBlackHoleActive;
		battleSoundsSource.OnStarbasePortalActive -= HandleOnStarbasePortalActive;

	}
	
	/// <summary>
	/// Hooks building and conveyor events to their effects. Call RemoveBaseSoundSource with the
	/// same instance to unhook them.
	/// </summary>
	public void SetBaseSoundSource(IBaseSoundSource baseSoundsSource)
	{
		baseSoundsSource.OnBuildingStarted += OnStartBuilding;
		baseSoundsSource.OnStartConveyor += OnStartConveor;
		baseSoundsSource.OnBuildingDestoyed += HandleOnDestroy;
		baseSoundsSource.OnBuildingFinished += PlayOnBuildingFinished;
		baseSoundsSource.OnFinishConveyor += HandleOnFinishConveyor;
	}

	public void RemoveBaseSoundSource(IBaseSoundSource baseSoundsSource)
	{
		baseSoundsSource.OnBuildingStarted -= OnStartBuilding;
		baseSoundsSource.OnStartConveyor -= OnStartConveor;
		baseSoundsSource.OnBuildingDestoyed -= HandleOnDestroy;
		baseSoundsSource.OnBuildingFinished -= PlayOnBuildingFinished;
		baseSoundsSource.OnFinishConveyor -= HandleOnFinishConveyor;
	}
	
	public void SetQuestsSoundSource(IQuestsSoundSource questsSoundsSource)
	{
		questsSoundsSource.OnNewQuestReceived += PlayNewQuestReceived;
	}
	
	public void RemoveQuestsSoundSource(IQuestsSoundSource questsSoundsSource)
	{
		questsSoundsSource.OnNewQuestReceived -= PlayNewQuestReceived;
	}
	
	public void SetScienceSoundSource(IScienceSoundSource scienceSoundsSource)
	{
		scienceSoundsSource.OnScienceStarted += PlayScienceStarted;
		scienceSoundsSource.OnScienceFinished += PlayScienceFinished;
	}
	
	public void RemoveScienceSoundSource(IScienceSoundSource scienceSoundsSource)
	{
		scienceSoundsSource.OnScienceStarted -= PlayScienceStarted;
		scienceSoundsSource.OnScienceFinished -= PlayScienceFinished;
	}

	/// <summary>
	/// Start registers AdvisorNotificationController.Instance through this method. All three
	/// advisor events share the message_council sound.
	/// </summary>
	public void SetAdvisorNotificationSoundSource(IAdvisorNotificationSoundSource soundsSource)
	{
		soundsSource.OnInviteToBattleSound += HandleOnInviteToBattleSound;
		soundsSource.OnTutorialTipSound += HandleOnTutorialTipSound;
		soundsSource.OnMailReadSound += HandleOnMailReadSound;
	}

	public void RemoveAdvisorNotificationSoundSource(IAdvisorNotificationSoundSource soundsSource)
	{
		soundsSource.OnInviteToBattleSound -= HandleOnInviteToBattleSound;
		soundsSource.OnTutorialTipSound -= HandleOnTutorialTipSound;
		soundsSource.OnMailReadSound -= HandleOnMailReadSound;
	}

	public void SetBattleResultSoundSource(IBattleResultSoundSource soundSource)
	{
		soundSource.OnBattleResultWin += HandleOnBattleResultWin;
		soundSource.OnBattleResultDefeat += HandleOnBattleResultDefeat;
	}

	public void RemoveBattleResultSoundSource(IBattleResultSoundSource soundSource)
	{
		soundSource.OnBattleResultWin -= HandleOnBattleResultWin;
		soundSource.OnBattleResultDefeat -= HandleOnBattleResultDefeat;
	}

	public void SetMailSoundSource(IMailSoundSource soundSource)
	{
		soundSource.OnNewMail += HandleOnNewMail;
	}

	public void RemoveMailSoundSource(IMailSoundSource soundSource)
	{
		soundSource.OnNewMail -= HandleOnNewMail;
	}

	public void SetIncomingAtackSoundSource(IIncomingAtackSoundSource soundSource)
	{
		soundSource.OnNewIncomingAtackReceived += HandleOnNewIncomingAtackReceived;
	}

	public void RemoveIncomingAtackSoundSource(IIncomingAtackSoundSource soundSource)
	{
		soundSource.OnNewIncomingAtackReceived -= HandleOnNewIncomingAtackReceived;
	}

	/// <summary>
	/// The effects from here down are positioned at this controller's transform, not at the camera.
	/// </summary>
	public void CreateMissionSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.createMission);
	}

	/// <summary>
	/// Plays the same sound as HandleOnFinishConveyor.
	/// </summary>
	public void FinishFactoryConveyorSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_finish);
	}

	public void GeneralLevelUpSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_levelup);
	}

	void HandleOnStarbasePortalActive ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.starbase_portal);
	}

	void HandleOnBlackHoleActive ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.black_hole_open);
	}
	
	void HandleOnMailReadSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnInviteToBattleSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnTutorialTipSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnStarbasePortalCreated ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.starbase_portal);
	}
	
	void HandleOnConstructionCreated ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.construction_open);
	}
	
	void HandleOnNewIncomingAtackReceived ()
	{
		Debug.Log("HandleOnNewIncomingAtackReceived");
		PlayGameSound(transform.position, SoundModel.SoundTypes.incomingAtack);
	}

	void HandleOnNewMail ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.new_mail);
	}

	void HandleOnBattleResultDefeat ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_battle_fail);
	}
	
	void HandleOnBattleResultWin ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_battle_win);
	}


	/// <summary>
	/// Maps the fired shell type to its effect. Entity types not listed play no sound.
	/// </summary>
	private void OnShellShoot(EntityType shell)
	{
		if (shell == EntityType.Shield)
		{
			PlayShieldRestored();
		} else if (shell == EntityType.Move)
		{
			PlayShipMoved();
		} else if (shell == EntityType.Bazooka)
		{
			PlayBazookaShot();
		} else if (shell == EntityType.WormLaser)
		{
			PlayWormLaserShot();
		} else if (shell == EntityType.MomentalLaser)
		{
			PlayMomentlLaser();
		}
	}

	private void PlayblackHole ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_black_hole);
	}
	
	private void PlayShieldRestored()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_shield_respawn);
	}

	private void PlayShipMoved()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_move);
	}

	private void PlayBazookaShot()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_rocket);
	}

	private void PlayWormLaserShot()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_worm);
	}
	
	private void PlayMomentlLaser()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_momental_lazer);
	}

	/// <summary>
	/// Every drone type shares dron_explosion; all other ship types, including ones added later,
	/// fall through to ship_explosion.
	/// </summary>
	private void PlayShipExploded(ShipType type)
	{
		switch (type)
		{
		case ShipType.WORM_LASER_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		case ShipType.MOMENTAL_LASER_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		case ShipType.CRAZY_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		case ShipType.SHIELD_HEALING_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		case ShipType.SHIELD_DAMAGE_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		case ShipType.HEALING_DRONE:
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
			break;
		default:
			PlayGameSound(transform.position, SoundModel.SoundTypes.ship_explosion);
			break;
		}
	}

	private void PlayShieldDamage()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_hit_shield);
	}

	private void PlayHPDamage()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_hit);
	}

	private void PlayRespawn()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_respawn);
	}

	/// <summary>
	/// A ship joining the battle uses the respawn sound.
	/// </summary>
	private void PlayShipJoined()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_respawn);
	}

	private void PlaySurprizePicked()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_take_bonus);
	}

	private void PlayScienceFinished()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.science_finish);
	}

	private void PlayScienceStarted()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.science_start);
	}

	/// <summary>
	/// The quest id is not used; every new quest plays the same sound.
	/// </summary>
	private void PlayNewQuestReceived(long questId)
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_new_quest);
	}

	private void PlayOnBuildingFinished()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_finish);
	}

	private void HandleOnDestroy()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_destroy);
	}

	private void OnStartBuilding()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_start);
	}

	private void OnStartConveor( )
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_start);
	}
	
	private void HandleOnFinishConveyor( )
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_finish);
	}
}
