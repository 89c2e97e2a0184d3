/*
 * Sync seeks the audio to frameIndex / fps seconds; for example, frame 45 at 30 fps gives 1.5 s.
 */
using UnityEngine;

public class AttachedAudio
{
	public AudioSource attachedAudioSource;
	public float frameIndex;
	public float fps;
	public bool togglePlay = true;
	public void Play()
	{
		if(attachedAudioSource && !attachedAudioSource.isPlaying)
		{
			attachedAudioSource.Play();
		}
	}
	
	public void Sync()
	{
		if(attachedAudioSource)
		{
			attachedAudioSource.time = frameIndex / fps;
		}
	}
}
