/*
 * Plays background music, UI sounds and effect sounds from one persistent object, using a fixed
 * pool of AudioSources that Init adds: one for music, four for UI, twenty for effects and two for
 * loops. Clips come from sound packs registered by name in soundAudios; an unknown name or a fully
 * busy pool silently skips the sound. PlayEffectSound only queues plays, and Update starts them
 * when due, drives the music state machine and stops expired loops. Init must run before
 * SetBgmMode, or before an Update with music on, reads the music source.
 */
using UnityEngine;
using System.Collections.Generic;


public class SoundManager : MonoBehaviour
{
	private static SoundManager _instance = null;
	public static SoundManager Instance {
		get {
			// Finds an existing SoundManager in the scene on first use, otherwise creates a new
			// GameObject holding one, and caches the result.
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
				if(_instance == null) {
					_instance = new GameObject(typeof(SoundManager).ToString(), typeof(SoundManager)).GetComponent<SoundManager>();
				}
			}
			return _instance;
		}
	}
	public static SoundManager SafeInstance { get { return (_instance != null) ? _instance : null; } }				// 다른 쓰레드에서 GameObejct, Component 등을 참조해서 가져오면 crash 발생하므로 이 함수는 반드시 main thread 에서 호출하도록 할 것.
	
	private bool _initialized = false;

	public bool optionBgmOn = true;
	public bool optionEffectOn = true;
		
	/// <summary>
	/// Mode string the music state machine in Update switches on; it acts on main, battle and
	/// battle_wait.
	/// </summary>
	private string bgmMode = "";
	/// <summary>
	/// Position in the main-mode cycle, 0 to 3; a bgmPlayStepTime of 0 means the current wait has
	/// not started yet.
	/// </summary>
	private int bgmPlayStep = 0;
	private float bgmPlayStepTime = 0f;
	private bool bgmFadeOut = false;

	private AudioListener audioListener = null;
	private AudioSource audioSourceBgm = null;
	private List<AudioSource> audioSourceUIs = new List<AudioSource>();
	private List<AudioSource> audioSourceEffects = new List<AudioSource>();
	private List<AudioSource> audioSourceLoopEffects = new List<AudioSource>();

	/// <summary>
	/// Three parallel queues of pending effect plays: entry i of each list belongs together, so
	/// they are added to and removed from together.
	/// </summary>
	private List<string> effectPendingNameList = new List<string>();
	private List<float> effectPendingTimeList = new List<float>();
	private List<float> effectPendingVolumeList = new List<float>();

	/// <summary>
	/// Per effect name, the time of its latest scheduled play, used by PlayEffectSound to throttle
	/// repeats.
	/// </summary>
	private Dictionary<string, float> effectLastPlayTimes = new Dictionary<string, float>();
	private Dictionary<string, float> effectLoopingTimes = new Dictionary<string, float>();

	private Dictionary<string, AudioClip> soundAudios = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Multiplier applied to effect volumes at queue time; SetZoom lowers it as zoom grows.
	/// </summary>
	public float zoomVolume = 1f;


	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void Init()
	{
		GameManager.Instance.Log("SoundManager.Init");

		if(_initialized == false) {
			_initialized = true;

			// 옵션값 로딩
			string saveKey = "OptionBgmOn";
			int readValue = 0;
			if(PlayerPrefs.HasKey(saveKey)) {
				readValue = PlayerPrefs.GetInt(saveKey);
			} else {
				// A missing preference counts as on, so a first run starts with music and effects
				// enabled.
				readValue = 1;
			}
			optionBgmOn = (readValue > 0) ? true : false;

			saveKey = "OptionEffectOn";
			if(PlayerPrefs.HasKey(saveKey)) {
				readValue = PlayerPrefs.GetInt(saveKey);
			} else {
				readValue = 1;
			}
			optionEffectOn = (readValue > 0) ? true : false;

			// 오디오
			if(audioListener == null) {
				audioListener = gameObject.AddComponent<AudioListener>();
			}
			if(audioSourceBgm == null) {
				audioSourceBgm = gameObject.AddComponent<AudioSource>();
			}
			if(audioSourceUIs.Count == 0) {
				audioSourceUIs.Add(gameObject.AddComponent<AudioSource>());
				audioSourceUIs.Add(gameObject.AddComponent<AudioSource>());
				audioSourceUIs.Add(gameObject.AddComponent<AudioSource>());
				audioSourceUIs.Add(gameObject.AddComponent<AudioSource>());
			}
			if(audioSourceEffects.Count == 0) {
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceEffects.Add(gameObject.AddComponent<AudioSource>());
			}
			if(audioSourceLoopEffects.Count == 0) {
				audioSourceLoopEffects.Add(gameObject.AddComponent<AudioSource>());
				audioSourceLoopEffects.Add(gameObject.AddComponent<AudioSource>());
			}		
		}
	}


	/// <summary>
	/// Instantiates the pack prefab under this object and registers each non-null clip by its name;
	/// a name that is already registered keeps its first clip.
	/// </summary>
	public void LoadSoundPack(string bundle, string soundPackName)
	{
		GameObject soundPackObject = ResourceManager.Instance.CreateObject(bundle, soundPackName, gameObject);
		SoundPack soundPack = soundPackObject.GetComponent<SoundPack>();
		if(soundPack != null) {
			for(int i = 0, max = soundPack.sounds.Length; i < max; i++) {
				if(soundPack.sounds[i] != null && soundAudios.ContainsKey(soundPack.sounds[i].name) == false) {
					soundAudios.Add(soundPack.sounds[i].name, soundPack.sounds[i]);
				}
			}
		}
	}
	
	public void PlayUISound(string name)
	{
		// Takes the first idle source of the four, and drops the sound if all four are busy; the
		// source's volume is left as it is.
		if(optionEffectOn == true && soundAudios.ContainsKey(name) == true) {
			for(int i = 0, max = audioSourceUIs.Count; i < max; i++) {
				if(audioSourceUIs[i].isPlaying == false) {
					audioSourceUIs[i].clip = soundAudios[name];
					audioSourceUIs[i].Play();
					break;
				}
			}
		}
	}

	/// <summary>
	/// reserveMaxTime초보다 더 미래에 이 사운드를 재생할 예약이 되어있으면 그리고 이 예약을 취소하고, reserveTimeDiff초버다 더 이전에 이 사운드가 재생된 적이 있으면 바로 재생시키고, 최근에 이 사운드가 재생된 적이 없을 경우 바로 재생되고, 최근에 이 사운드가 재생된 경우 reserveTimeDiff초이후에 재생을 예약해둔다.
	/// 사운드가 너무 한꺼번에 겹쳐 재생되어 시끄러운 것을 방지하기 위한 기능.
	/// </summary>
	public void PlayEffectSound(string name, float volume = 1.0f, float reserveMaxTime = 0.0f, float reserveTimeDiff = 0.0f)
	{
		// Example with reserveMaxTime 0.3 and reserveTimeDiff 0.1: with the last play at 10.0, a
		// call at 10.05 queues a play at 10.1, and a call at 10.06 queues 10.2. Once the latest
		// scheduled time reaches now + 0.3, further calls are dropped. With both at 0, a second
		// call in the same frame is dropped.
		if(optionEffectOn == true) {
			if(effectLastPlayTimes.ContainsKey(name) == true) {
				float playTime = effectLastPlayTimes[name];
				if(playTime >= Time.time + reserveMaxTime) {
					// 이 사운드는 너무 먼 미래에 이미 재생이 예약되어 있으므로 새로 예약할 필요가 없다.
				} else if(playTime + reserveTimeDiff > Time.time) {
					// 이 사운드가 예약만 되어 있고 아직 재생되지 않았으므로 재생시간을 reserveTimeDiff초 뒤로 예약해둔다.
					effectLastPlayTimes[name] = playTime + reserveTimeDiff;
					effectPendingNameList.Add(name);
					effectPendingTimeList.Add(playTime + reserveTimeDiff);
					effectPendingVolumeList.Add(volume * zoomVolume);
				} else {
					// 이 사운드가 재생은 되었으나 reserveTimeDiff초 이전에 재생된 것이므로 지금 다시 재생한다.
					effectLastPlayTimes[name] = Time.time;
					effectPendingNameList.Add(name);
					effectPendingTimeList.Add(Time.time);
					effectPendingVolumeList.Add(volume * zoomVolume);
				}
			} else {
				effectLastPlayTimes.Add(name, Time.time);
				effectPendingNameList.Add(name);
				effectPendingTimeList.Add(Time.time);
				effectPendingVolumeList.Add(volume * zoomVolume);
			}
		}
	}
	
	/// <summary>
	/// Each call pushes the stop time to now + playTime, so repeated calls keep the loop alive; a
	/// clip that is already looping is not restarted and keeps its first volume.
	/// </summary>
	public void PlayLoopEffectSound(string name, float volume, float playTime)
	{
		if(optionEffectOn == true) {
			if(effectLoopingTimes.ContainsKey(name) == true) {
				float currentPlayTime = effectLoopingTimes[name];
				effectLoopingTimes[name] = Time.time + playTime;
			} else {
				effectLoopingTimes.Add(name, Time.time + playTime);
			}
			if(soundAudios.ContainsKey(name) == true && IsLoopPlaying(soundAudios[name]) == false) {
				for(int i = 0, max = audioSourceLoopEffects.Count; i < max; i++) {
					if(audioSourceLoopEffects[i].isPlaying == false) {
						audioSourceLoopEffects[i].clip = soundAudios[name];
						audioSourceLoopEffects[i].Play();
						audioSourceLoopEffects[i].loop = true;
						audioSourceLoopEffects[i].volume = volume;
						break;
					}
				}
			}
		}
	}

	private bool IsLoopPlaying(AudioClip clip)
	{
		for(int i = 0, max = audioSourceLoopEffects.Count; i < max; i++) {
			if(audioSourceLoopEffects[i].isPlaying == true && audioSourceLoopEffects[i].clip == clip) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Changing the mode restarts the main cycle at step 0 and, if music is playing, starts a fade.
	/// Update starts the new mode's music only once the source has stopped. Setting the same mode
	/// again does nothing.
	/// </summary>
	public void SetBgmMode(string _mode)
	{
		if(bgmMode != _mode) {
			bgmMode = _mode;
			bgmPlayStep = 0;
			bgmPlayStepTime = 0f;
			if(audioSourceBgm.isPlaying == true) {
				bgmFadeOut = true;
			}
		} else {
			// Do Nothing.
		}
	}

	public void PauseBgm()
	{
		if(audioSourceBgm.isPlaying == true) {
			audioSourceBgm.Pause();
		}
	}

	public void ResumeBgm()
	{
		if(audioSourceBgm.isPlaying == false) {
			audioSourceBgm.Play();
		}
	}


	/// <summary>
	/// Zoom 2 gives zoomVolume 0.5 and zoom 4 gives 0.25, while any zoom below 1 gives full volume;
	/// it only affects effects queued after the call.
	/// </summary>
	public void SetZoom(float _zoom)
	{
		if(_zoom < 1f) {
			zoomVolume = 1f;
		} else {
			zoomVolume = 1f / _zoom;
		}
	}


	void Update()
	{
		if(optionBgmOn == true) {	// 배경음 옵션을 꺼놓으면 아예 재생 안됨
			if(audioSourceBgm.isPlaying == true) {
				// 뭔가 재생중이면,
				if(bgmFadeOut == true) {
					// 페이드아웃 시키기.
					audioSourceBgm.volume -= Time.deltaTime / 0.5f;	// 0.5초에 걸쳐서 페이드아웃 한다.
					// On reaching zero the source stops and its volume goes back to 1, so the next
					// mode's clip, started on a later frame, is not silent.
					if(audioSourceBgm.volume <= 0f) {
						audioSourceBgm.Stop();
						audioSourceBgm.volume = 1f;
						bgmFadeOut = false;
					}
				}
			} else {
				// 배경음 재생중이 아니라면,
				if(bgmFadeOut == true) {
					bgmFadeOut = false;
				}
				// Main mode cycles: step 0 plays main_bgm01, step 1 waits 5 seconds after it ends,
				// step 2 plays main_embient01, step 3 waits 5 seconds, then back to step 0. Steps
				// only advance on frames where the source is not playing.
				if(bgmMode == "main") {
					if(bgmPlayStep == 0) {
						bgmPlayStep++;
						bgmPlayStepTime = 0f;
						if(soundAudios.ContainsKey("main_bgm01") == true) {
							audioSourceBgm.clip = soundAudios["main_bgm01"];
							audioSourceBgm.Play();
							audioSourceBgm.volume = 1f;
						}
					} else if(bgmPlayStep == 1) {
						// The first idle frame stamps the start of the wait, which is why
						// bgmPlayStepTime is reset to 0 between steps.
						if(bgmPlayStepTime == 0f) {
							bgmPlayStepTime = Time.time;
						}
						if(bgmPlayStepTime + 5f < Time.time) {
							bgmPlayStep++;
							bgmPlayStepTime = 0f;	// 5초간 기다린다.
						}
					} else if(bgmPlayStep == 2) {
						bgmPlayStep++;
						bgmPlayStepTime = 0f;
						if(soundAudios.ContainsKey("main_embient01") == true) {
							audioSourceBgm.clip = soundAudios["main_embient01"];
							audioSourceBgm.Play();
							audioSourceBgm.volume = 1f;
						}
					} else if(bgmPlayStep == 3) {
						if(bgmPlayStepTime == 0f) {
							bgmPlayStepTime = Time.time;
						}
						if(bgmPlayStepTime + 5f < Time.time) {
							bgmPlayStep = 0;
							bgmPlayStepTime = 0f;	// 5초간 기다린다.
						}
					}
				} else if(bgmMode == "battle") {
					// Battle modes have no pause: whenever the source is idle the clip is started
					// again, so it repeats back to back.
					if(soundAudios.ContainsKey("battle") == true) {
						audioSourceBgm.clip = soundAudios["battle"];
						audioSourceBgm.Play();
						audioSourceBgm.volume = 1f;
					}
				} else if(bgmMode == "battle_wait") {
					if(soundAudios.ContainsKey("battle_wait") == true) {
						audioSourceBgm.clip = soundAudios["battle_wait"];
						audioSourceBgm.Play();
						audioSourceBgm.volume = 1f;
					}
				}
			}
		}

		if(optionEffectOn == true) {
			// 효과음 재생이 예약된 것이 있으면,
			for(int i = effectPendingTimeList.Count - 1; i >= 0 ; i--) {
				if(effectPendingTimeList[i] <= Time.time) {
					// 지금 재생해야 한다면,
					if(soundAudios.ContainsKey(effectPendingNameList[i]) == true) {
						for(int j = 0, max = audioSourceEffects.Count; j < max; j++) {
							if(audioSourceEffects[j].isPlaying == false) {
								audioSourceEffects[j].clip = soundAudios[effectPendingNameList[i]];
								audioSourceEffects[j].Play();
								audioSourceEffects[j].volume = effectPendingVolumeList[i];
								break;
							}
						}
					}
					// A due entry is removed even when its clip is unknown or all twenty effect
					// sources are busy, so such a play is dropped, not delayed.
					effectPendingTimeList.RemoveAt(i);
					effectPendingNameList.RemoveAt(i);
					effectPendingVolumeList.RemoveAt(i);
				}
			}
		
			foreach (KeyValuePair<string, float> kvp in effectLoopingTimes) {
				if(kvp.Value < Time.time) {
					if(soundAudios.ContainsKey(kvp.Key) == true) {
						for(int i = 0, max = audioSourceLoopEffects.Count; i < max; i++) {
							if(audioSourceLoopEffects[i].isPlaying == true && audioSourceLoopEffects[i].clip == soundAudios[kvp.Key]) {
								audioSourceLoopEffects[i].Stop();
							}
						}
					}
					effectLoopingTimes.Remove(kvp.Key);
					// Leaving the loop right after Remove stops enumeration of the changed
					// dictionary; at most one expired loop is handled per frame.
					break;
				}
			}
		}
	}
}
