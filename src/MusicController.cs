/*
 * Wraps a RhythmTool and its RhythmEventProvider, found on the same GameObject, behind a single
 * instance so other code can drive playback through static methods. Loading runs through Init,
 * which hands the clip to RhythmTool and defers the caller's callback until the provider raises
 * SongLoaded. Beat and onset events are re-raised as static events, and when the controls toggle
 * is on they also drive particles and a BPM label. The music on/off state and the latency value
 * are saved in PlayerPrefs and restored in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using DG.Tweening;

public class MusicController: MonoBehaviour 
{
	/// <summary>
	/// Set in Awake; the static members dereference it, so they need Awake to have run first.
	/// </summary>
	private static MusicController instance {get; set;}

	private RhythmTool rhythmTool;
	private RhythmEventProvider rhythmEvent;
	private AudioClip audioClip;
	
	private System.Action onSongLoaded;
	public System.Action onSongEnd;
	
	void Awake () 
	{
		instance=this;
		
		// Neither field is serialized, so both are in practice looked up here, and the
		// subscriptions below need the provider to be on this GameObject.
		if(rhythmTool==null)
		{
			rhythmTool = GetComponent<RhythmTool>();
		}
		
		if(rhythmEvent==null)
		{
			rhythmEvent=GetComponent<RhythmEventProvider>();
		}
		
		rhythmEvent.SongLoaded += SongLoaded;
		rhythmEvent.SongEnded += SongEnded;
		rhythmEvent.OnBeat += OnBeat;
		rhythmEvent.OnSet +=	OnSet;
		
		if(playOrStop)
		{
			playOrStop.onClick.AddListener(
				delegate{
					// Starts from time 0 without looping, or stops with a 1.5 second fade,
					// depending on whether the fake source is playing.
					if(!IsFakePlaying)	{	Play(0, false, 1f);}
					else			{	Stop(null, true);}
				}
			);
		}
	}

	void LateUpdate ()
	{
		if(controlsToggle && controlsToggle.isOn)
		{
			if(playOrStopIcon)
			{
				// Shows one glyph while the fake source plays and another otherwise, only when the
				// controls are shown.
				if(IsFakePlaying){	playOrStopIcon.text = "\uE102";}
				else		{	playOrStopIcon.text = "\uE15B";}
			}
		}
	}

	private void OnSet(OnsetType type, Onset onset)
	{
		// Drops an onset only when its rank is below the minimum and its strength is outside the
		// min–max band. With the defaults 3, 5 and 20, rank 2 at strength 25 is dropped, but rank
		// 4 at strength 25 passes.
		if(onset.rank < onSetMinRank && (onset.strength > onSetMaxStrength || onset.strength < onSetMinStrength)) return;
		
		if(controlsToggle && controlsToggle.isOn)
		{
			switch (type){
			case OnsetType.Low:
				if(particleOnSetLow!=null) particleOnSetLow.Emit(1);
				break;
			case OnsetType.Mid:
				if(particleOnSetMid!=null) particleOnSetMid.Emit(1);
				break;
			case OnsetType.High:
				if(particleOnSetHigh!=null) particleOnSetHigh.Emit(1);
				break;
			case OnsetType.All:
				if(particleOnBeat!=null) particleOnBeat.Emit(1);
				break;
			}
		}

		// Subscribers get every onset that passes the filter, whether or not the particles are
		// shown.
		if(OnSetHandle!=null) OnSetHandle(type, onset);
	}


	private static bool isRealPlaying;
	public static bool IsRealPlaying
	{
		get{
			if(instance!=null && instance.rhythmTool!=null)
			{	isRealPlaying = instance.rhythmTool.audioSourceReal.isPlaying; return isRealPlaying;}
			return false;
		}
	}
	private bool isFakePlaying;
	public bool IsFakePlaying
	{
		get{
			if(instance!=null && instance.rhythmTool!=null)
			{	isFakePlaying = instance.rhythmTool.audioSourceFake.isPlaying; return isFakePlaying;}
			return false;
		}
	}
	public float TimeFake{
		get{
			if(instance!=null && instance.rhythmTool!=null)
			{	return instance.rhythmTool.audioSourceFake.time;}
			// Returns -1 when unavailable, while TimeReal returns 0.
			return -1;
		}
	}
	
	public bool SongIsLoaded{
		get{
			if(instance!=null && instance.rhythmTool!=null)
			{	return instance.rhythmTool.songLoaded;}
			return false;
		}
		set{
			if(instance!=null && instance.rhythmTool!=null){	instance.rhythmTool.songLoaded=value;}
		}
	}

	public static float TimeReal{
		get{
			if(instance!=null && instance.rhythmTool!=null)
			{	return instance.rhythmTool.audioSourceReal.time;}
			return 0;
		}
	}
	
	[SerializeField] private ParticleSystem particleOnSetLow;
	[SerializeField] private ParticleSystem particleOnSetMid;
	[SerializeField] private ParticleSystem particleOnSetHigh;
	[SerializeField] private ParticleSystem particleOnBeat;
	[SerializeField] private Text bpm;

	[SerializeField] private Button playOrStop;
	[SerializeField] private Text playOrStopIcon;
	
	[SerializeField] private Toggle controlsToggle;
	[SerializeField] private GameObject[] controls;
	[SerializeField] public Toggle musicToggle;
	[SerializeField] private UISlider latencySlider;
	
	public AudioSource AudioSourceReal{get{return instance.rhythmTool.audioSourceReal;}}
	public AudioSource AudioSourceFake{get{return instance.rhythmTool.audioSourceFake;}}

	[Header("OnSet Config")]
	[SerializeField] [Range(1,5)]  private float onSetMinRank 	 = 3;
	[SerializeField] [Range(0,10)] private float onSetMinStrength= 5;
	[SerializeField] [Range(5,20)] private float onSetMaxStrength= 20;


	public static event System.Action<Beat> 		OnBeatHandle;
	public static event System.Action<OnsetType, Onset>	OnSetHandle;

	
	private void OnBeat(Beat beat)
	{
		if(OnBeatHandle!=null) OnBeatHandle(beat);
		
		if(controlsToggle && controlsToggle.isOn)
		{
			// Prints the beat's bpm value as received, without rounding.
			if(bpm)	bpm.text = "BMP: "+beat.bpm;
		}
	}

	public void SliderRankChanged(Slider slider){			onSetMinRank 	= slider.value;}
	public void SliderMinStrengthChanged(Slider slider){	onSetMinStrength= slider.value;}
	public void SliderMaxStrengthChanged(Slider slider){	onSetMaxStrength= slider.value;}


	/// <summary>
	/// Restores the music toggle and latency before applying control visibility.
	/// </summary>
	void Start()
	{
		CheckMusic();
		CheckLatency();
		CheckShowHideControls();
	}

	public static void Init(System.Action actionOnDone, AudioClip clip, bool autoPlay = true, bool loop = true)
	{
		// When autoPlay is set, playback starts from 0 with a 0.5 second fade before the caller's
		// callback runs. If that clip is already loaded, this happens at once.
		instance.Init(()=>{
			if(autoPlay) Play(0, loop, 0.5f);
			if(actionOnDone!=null) actionOnDone();
		} , clip);
	}
	private void Init(System.Action actionOnDone, AudioClip clip, float fadeTime=0.25f)
	{
		// Clips are matched by name only. A new or different clip is loaded, and the callback is
		// stored so that SongLoaded fires it later.
		if(audioClip==null || audioClip.name!=clip.name)
		{
			audioClip=clip;
			SongIsLoaded=false;
			onSongLoaded = actionOnDone;
			rhythmTool.Init(audioClip, fadeTime);
		}
		else if(audioClip!=null && audioClip.name==clip.name)
		{
			// The same clip is already loaded, so the callback runs right away without reloading.
			if(actionOnDone!=null) actionOnDone();
		}
		else Stop(()=>{if(actionOnDone!=null) actionOnDone();}, false, 0.25f);
	}
	
	private void SongLoaded()
	{
		if(onSongLoaded!=null) onSongLoaded();
	}

	private void SongEnded()
	{
		if(onSongEnd!=null) onSongEnd();
	}

	public static float latency = 0.125f;
	public static void Play(float time=0f, bool loop=false, float fadeTime = 0.5f, float delayRealAudio=0, TweenCallback actionOnLatency=null)
	{
		// Ignored while already playing. Passes 1 when no music toggle is assigned or it is on,
		// and 0 otherwise.
		if(!instance.rhythmTool.isPlaying)
		{
			instance.rhythmTool.Play((bool onDone)=>{
				// actionOnLatency runs `latency` seconds after RhythmTool reports playback
				// started.
				DOVirtual.DelayedCall(latency, ()=>{
					if(actionOnLatency!=null) actionOnLatency();
				});
			}, loop, time, instance.musicToggle==null ? 1 : instance.musicToggle.isOn ? 1:0, fadeTime, delayRealAudio);
		}
	}

	public static void Stop(System.Action actionOnDone, bool pitch=true, float fadeTime = 1.5f)
	{
		instance.rhythmTool.Stop(actionOnDone, pitch, fadeTime);
	}
	public static void Pause(bool pause)
	{
		if(pause) instance.rhythmTool.Pause();
		else 	  instance.rhythmTool.UnPause();
	}

	public static void SetPitch(float pitch, float timeAnim=0, TweenCallback<float> onUpdate=null)
	{
		instance.rhythmTool.SetPitch(pitch, timeAnim, onUpdate);
	}
	
	
	public void CheckShowHideControls()
	{
		if(controls!=null && controlsToggle)
		{	
			foreach (GameObject g in controls){ g.SetActive(controlsToggle.isOn);}
		}
	}
	
	public static bool musicIsOn{
		get{
			if(instance && instance.musicToggle)
			{
				return instance.musicToggle.isOn;
			}
			// Reports music as on when there is no instance or toggle.
			return true;
		}
	}
	
	
	private void CheckMusic()
	{
		if(musicToggle)
		{
			// With no saved value, the default of 1 turns music on.
			musicToggle.isOn = PlayerPrefs.GetInt("musicToggle", 1)==1 ? true:false;
		}
	}
	public void ToggleMusic()
	{
		if(musicToggle)
		{
			PlayerPrefs.SetInt("musicToggle", musicToggle.isOn ? 1:0);
			PlayerPrefs.Save();
			
			if(musicToggle.isOn)	rhythmTool.FadeIn(null, 1.0f, 0.125f);
			else 					rhythmTool.FadeOut(null, 0.125f);

		}
	}
	
	private void CheckLatency()
	{
		if(latencySlider)
		{
			// The static default of 0.125 only holds when no slider is assigned. With a slider and
			// no saved value, latency becomes 0.075.
			latency = PlayerPrefs.GetFloat("latency", 0.75f/10);
			latencySlider.SetValueScaled(latency);
		}
	}
	public void SliderLatency()
	{
		// Stores the slider's scaled value, so it matches what SetValueScaled restores.
		PlayerPrefs.SetFloat("latency", latencySlider.ScaleValue);
		PlayerPrefs.Save();
		latency = latencySlider.ScaleValue;
	}


	public void LoadAudioClip(System.Action<float, AudioClip> actionOnLoad, string fileName){
		StartCoroutine(DoLoadAudioClip(actionOnLoad, fileName));
	}
	public IEnumerator DoLoadAudioClip(System.Action<float, AudioClip> actionOnLoad, string fileName)
	{
		ResourceRequest request = Resources.LoadAsync<AudioClip>(fileName);
		// Reports progress every frame with a null clip, so callers must handle null until the
		// final call.
		while(!request.isDone){actionOnLoad(request.progress, null); yield return null;}
		if(request.isDone && request.asset!=null)
		{
			// A final progress of 1 carries the clip, while -1 with null means the resource was
			// not found.
			actionOnLoad(1, request.asset as AudioClip);
		}
		else
		{
			UILog.LogError("DoLoadAudioClip: "+fileName+" NOT FOUND");
			actionOnLoad(-1, null);
		}
	}
	
	
}
