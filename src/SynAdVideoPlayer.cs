using System;
using UnityEngine;

/// <summary>
/// Plays a video creative's clip to its end; a skippable one can be skipped after "vidskip"
/// seconds.
/// </summary>
public class SynAdVideoPlayer : SynAdPlayer
{
    private AudioSource source;

    protected override bool Show (WWW www)
    {
        // The clip's format is read from its WAV header: channels at 22, sample rate at 24, bytes
        // per sample frame at 32, data size at 40.
        byte[] data = www.bytes;
        if (data.Length < 44)
            return false;

        int channels = BitConverter.ToInt16 (data, 22);
        int frequency = BitConverter.ToInt32 (data, 24);
        int frameSize = BitConverter.ToInt16 (data, 32);
        if (frameSize <= 0)
            return false;

        source = gameObject.AddComponent<AudioSource> ();
        source.clip = AudioClip.Create (session.AdCreative.CreativeId, BitConverter.ToInt32 (data, 40) / frameSize, channels, frequency, false);
        source.Play ();

        endAfter = source.clip.length;
        if (session.AdCreative.ServerTargeting.VideoBehaviour == SynAdVideoBehaviour.Skippable) {
            skipAfter = MetaSeconds (SynAdCreativeMetaKey.VideoSkipCountDown, 0);
        }
        return true;
    }

    protected override void Draw ()
    {
        GUILayout.Label ("Video " + source.clip.name + " " + source.time.ToString ("0.0") + "/" + source.clip.length.ToString ("0.0"));
    }
}
