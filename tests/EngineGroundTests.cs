/*
 * Checks frame animation and attached audio on the engine stub. A looping animation picks frames
 * by elapsed time and hides during its pause, while a one-shot animation stops on its last frame
 * and fires AnimateDone once. AttachedAudio starts its source at the time of its frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineGroundTests : EngineTest
{
    [Fact]
    public void LoopingAnimationShowsFramesByTimeAndHidesDuringThePause()
    {
        var animation = Scenes.LoadingAnimation("Loading", true);
        animation.speed = 10f;
        animation.pauseBetweenLoop = 1f;
        // 4 frames at speed 10 and a 1 s pause: a 1.4 s cycle, frames 0-3 in its first 0.4 s.
        Host.Frames(6);
        Assert.Equal("frame02", animation.UITexture.mainTexture.name);
        Assert.True(animation.UITexture.enabled);
        Host.Frames(9);
        Assert.False(animation.UITexture.enabled);
        Host.Frames(29);
        Assert.True(animation.UITexture.enabled);
        Assert.Equal("frame00", animation.UITexture.mainTexture.name);
    }

    [Fact]
    public void OneShotAnimationHoldsItsLastFrameAndSaysDoneOnce()
    {
        var animation = Scenes.LoadingAnimation("Loading", false);
        animation.speed = 10f;
        int done = 0;
        animation.AnimateDone += () => done++;
        // Thirty frames run far past the four frames, yet AnimateDone has fired only once.
        Host.Frames(30);
        Assert.Equal(1, done);
        Assert.Equal("frame03", animation.UITexture.mainTexture.name);
    }

    [Fact]
    public void AttachedAudioSeeksToTheFrameTime()
    {
        var source = new GameObject("Audio").AddComponent<AudioSource>();
        var attached = new AttachedAudio { attachedAudioSource = source, frameIndex = 45, fps = 30 };
        attached.Play();
        attached.Sync();
        Assert.True(source.isPlaying);
        // Frame 45 at 30 fps is 45 / 30 = 1.5 seconds, compared to three decimal places.
        Assert.Equal(1.5f, source.time, 3);
    }
}
