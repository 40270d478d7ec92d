/*
 * Fades its AudioSource in and out, reading volume and on/off settings from PlayerPrefs. On Awake
 * it registers itself as GameController's current music and starts fading in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public AudioSource musicSource;
	
	public MusicManager()
	{
	}
	
	void Awake()
	{
		GameController.Instance.currentMusic = this;
		StartCoroutine(FadeIn());
	}
	
	public void Play()
	{
		if (!musicSource.isPlaying)
		{
			StartCoroutine(FadeIn());
		}
	}
	
	public void Stop()
	{
		StartCoroutine(FadeOut());
	}
	
	public void Pause()
	{
		StartCoroutine(FadeOut(true));
	}
	
	private IEnumerator FadeOut(bool pause = false)
	{
		float toVolume = 0f;
		
		int steps = 3;
		// Steps down from the current volume in three 0.05 s steps, then sets 0; for example, 0.6
		// gives 0.6, 0.4, 0.2 and then 0.
		float delta = musicSource.volume / steps;
		
		for (int i = 0; i < steps; ++i)
		{
			musicSource.volume = (steps - i) * delta;
			yield return new WaitForSeconds(0.05f);
		}
		
		musicSource.volume = toVolume;
		
		if (pause)
		{
			musicSource.Pause();
		}
		else
		{
			musicSource.Stop();	
		}
	}
	
	private IEnumerator FadeIn()
	{
		yield return new WaitForSeconds(0.1f);
		
		float toVolume = 0.5f;
		
		if (PlayerPrefs.HasKey("musicVol"))
		{
			toVolume = PlayerPrefs.GetFloat("musicVol");
		}
		
		int musicAllowed = 1;
		
		if (PlayerPrefs.HasKey("music"))
		{
			musicAllowed = PlayerPrefs.GetInt("music");
		}
		
		// A saved volume of 0, or music set to 0, disables the source instead of playing it; the
		// defaults are 0.5 and on.
		if (toVolume == 0 || musicAllowed == 0)
		{
			musicSource.volume = 0f;
			musicSource.enabled = false;
			yield break;
		}
		
		musicSource.volume = 0f;
		musicSource.enabled = true;
		musicSource.Play();
		
		int steps = 5;
		// Five 0.05 s steps starting at 0; for example, a target of 0.5 gives 0, 0.1, 0.2, 0.3,
		// 0.4 and then the full 0.5.
		float delta = toVolume / steps;
		
		for (int i = 0; i < steps; ++i)
		{
			musicSource.volume = i * delta;
			yield return new WaitForSeconds(0.05f);
		}
		
		musicSource.volume = toVolume;
	}
}
