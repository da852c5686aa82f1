/*
 * Drives one looping AudioSource for background music, picking the clip from the game state or a
 * round start, and scales one-shot effects by a stored effect volume. Init must run first: it
 * fetches the AudioSource that every other method uses and applies the saved option volumes.
 */
using UnityEngine;

/// <summary>
/// Plays the menu and round music and the one-shot effects, at the volumes of the options.
/// </summary>
public class MusicGenerator : MonoBehaviour
{
	public AudioClip menuMusic;
	public AudioClip roundMusic;

	AudioSource musicSource;
	float sfxVolume = 1f;

	public void Init()
	{
		musicSource = GetComponent<AudioSource>();
		musicSource.loop = true;

		GameOptions options = GameState.Instance().mOptions;
		SetMusicVolume(options.mMusicVolume);
		SetSfxVolume(options.mSfXVolume);
	}

	public void SetGameState(CurrentGameState state)
	{
		// Only the launch screen and game over change the music; other states leave it as it is.
		if (state == CurrentGameState.GS_LaunchScreen)
		{
			PlayMusic(menuMusic);
		}
		else if (state == CurrentGameState.GS_GameOver)
		{
			musicSource.Stop();
		}
	}

	public void StartRound()
	{
		PlayMusic(roundMusic);
	}

	public void StopAll()
	{
		musicSource.Stop();
	}

	void PlayMusic(AudioClip clip)
	{
		// Asking for the clip already playing keeps it going instead of restarting it from the
		// beginning.
		if (musicSource.clip == clip && musicSource.isPlaying)
		{
			return;
		}
		musicSource.Stop();
		musicSource.clip = clip;
		musicSource.Play();
	}

	public void PlayOneShotFX(AudioClip clip, AudioSource source, float volume)
	{
		if (clip && source)
		{
			// Example: a volume of 0.5 with an effect volume of 0.8 plays at 0.4.
			source.PlayOneShot(clip, volume * sfxVolume);
		}
	}

	public void SetMusicVolume(float v)
	{
		musicSource.volume = v;
	}

	public void SetSfxVolume(float v)
	{
		sfxVolume = v;
	}
}
