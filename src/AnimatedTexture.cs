/*
 * Plays a frame animation on a UITexture using every Texture2D found in a Resources folder. The
 * frames are loaded on Start and unloaded when the object is destroyed. Each Update advances a
 * start-delay timer and a play timer but skips frames longer than 0.1 s, so a hitch does not jump
 * the animation ahead.
 */
using UnityEngine;
using System;

public class AnimatedTexture : MonoBehaviour
{
    public string ResourceFolderName;
    public UITexture UITexture;

    public float startDelay;

    public float speed = 50f;
    public bool loop = true;

    public float pauseBetweenLoop = 3;


    public event Action AnimateDone;

    Texture2D[] frames;

    int frameIndex;
    float time = 0;

    float delayStartTime = 0;
    // Use this for initialization
    void Start()
    {
        frames = Resources.LoadAll<Texture2D>(ResourceFolderName);

    }

    void OnDestroy()
    {
        if (frames != null)
        {
            foreach (var texture in frames)
            {
                Resources.UnloadAsset(texture);
            }

            frames = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.deltaTime < 0.1f)
        {
            delayStartTime += Time.deltaTime;
        }

        if (delayStartTime < startDelay)
        {
            return;
        }

        if (Time.deltaTime < 0.1f)
        {
            time += Time.deltaTime;
        }

        if (loop)
        {
            // Looping appends pauseBetweenLoop seconds of hidden time to each cycle. With 10
            // frames, speed 50 and pause 3, the cycle is 10 + 150 = 160, so indices 10–159 hide
            // the texture for 3 s.
            frameIndex = (int)((time * speed) % (frames.Length + pauseBetweenLoop * speed));

            if (frameIndex >= 0 && frameIndex < frames.Length)
            {
                UITexture.enabled = true;
                UITexture.mainTexture = frames[frameIndex];
            }
            else
            {
                UITexture.enabled = false;
            }
        }
        else
        {
            frameIndex = (int)((time * speed) % frames.Length);

            // A non-looping animation holds its last frame and raises AnimateDone once, then
            // clears the handler so it never fires again.
            if ((int)(time * speed) < frames.Length)
            {
                UITexture.mainTexture = frames[frameIndex];
            }
            else
            {
                UITexture.mainTexture = frames[frames.Length - 1];

                if (AnimateDone != null)
                {
                    AnimateDone();
                    AnimateDone = null;
                }
            }
        }
    }
}
