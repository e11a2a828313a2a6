/*
 * Keeps one music player alive across scenes. Awake starts the Oort theme when the list has that
 * index and fades the volume in from 0 over 5 seconds. Each scene load picks a track by scene
 * name. ChangeTrack fades out over the delay, swaps the clip, then fades back to the volume read
 * in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OST : SingletonMono<OST>
{
	public enum Tracks
	{
		MainTheme,
		OortTheme
	}

	[SerializeField]
	List<AudioClip> _tracks;
	AudioClip _currentClip;
	float _currVolume;

	void Awake()
	{
		BaseClient.DontDestroyOnLoad( gameObject, true );
		Scene.OnSceneLoad+= OnSceneChange;
		if(_tracks.Count > (int)Tracks.OortTheme)
		{
			_currentClip = _tracks[(int)Tracks.OortTheme];
			_currVolume = audio.volume;
			audio.clip = _tracks[(int)Tracks.OortTheme];
		}
		audio.Play();
		iTween.AudioFrom( gameObject, 0, 1f, 5f );
		
	}

	void OnSceneChange( string scene )
	{
		// Scene names not listed here leave the current track playing.
		switch(scene)
		{
			case "fight":
			case "oortCloud":
			{
				StartCoroutine( ChangeTrack( OST.Tracks.OortTheme, 2f ) );
			} break;
			case "base":
			case "hangar":
			{
				StartCoroutine( ChangeTrack( OST.Tracks.MainTheme, 2f ) );
			} break;
		}
	}

	IEnumerator ChangeTrack( OST.Tracks newTrack, float delay )
	{
		if( (int)newTrack >= _tracks.Count)
		{
			yield break;
		}
		
		// When the requested clip is already current nothing happens, so moving between base and
		// hangar keeps the music uninterrupted.
		if( _currentClip != _tracks[(int)newTrack] )
		{
			iTween.AudioTo( gameObject, 0, 1f, delay);
			yield return new WaitForSeconds( delay );
			
			audio.clip = _tracks[(int)newTrack];
			_currentClip = _tracks[(int)newTrack];
			audio.Play();
			iTween.AudioTo( gameObject, _currVolume, 1f, delay);
		}
		yield return null;
	}

}
