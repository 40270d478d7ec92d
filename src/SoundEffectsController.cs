using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the sound effects of Config.allAudioClips, each through its own AudioSource, at the
/// sound volume while sound is switched on. A looped effect plays until StopEffect.
/// </summary>
public class SoundEffectsController : MonoBehaviour
{
	private static SoundEffectsController instance;
	
	private Dictionary<soundEffectsTypes, AudioSource> sources = new Dictionary<soundEffectsTypes, AudioSource>();
	
	public static SoundEffectsController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject();
				instance = gameObject.AddComponent<SoundEffectsController>();
				gameObject.name = "SoundEffectsController";
				gameObject.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}
	
	private void Awake()
	{
		Config.LoadSoundEffects();
	}
	
	/// <summary>
	/// Sound switched off, or a missing clip, plays nothing. Playing an effect again restarts it.
	/// </summary>
	public void PlayEffect(soundEffectsTypes type, bool loop = false)
	{
		if (PlayerPrefs.GetInt("sound", 1) != 1)
		{
			return;
		}
		
		AudioClip clip;
		if (!Config.allAudioClips.TryGetValue(type, out clip) || clip == null)
		{
			return;
		}
		
		AudioSource source;
		if (!sources.TryGetValue(type, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			sources.Add(type, source);
		}
		
		source.clip = clip;
		source.loop = loop;
		source.volume = GameController.Instance.soundVol;
		source.Play();
	}
	
	public void PlayEffectDelay(soundEffectsTypes type, float delay)
	{
		StartCoroutine(PlayEffectAfter(type, delay));
	}
	
	private IEnumerator PlayEffectAfter(soundEffectsTypes type, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlayEffect(type);
	}
	
	public void StopEffect(soundEffectsTypes type)
	{
		AudioSource source;
		if (sources.TryGetValue(type, out source))
		{
			source.Stop();
		}
	}
}
