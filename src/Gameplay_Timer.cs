using UnityEngine;

/// <summary>
/// Song time of a play: starts at delay_start (a negative value is a lead-in before the song),
/// runs with the frames while playing and stands still while paused. The song's audio starts when
/// the time reaches 0 and pauses and resumes with the timer.
/// </summary>
public class Gameplay_Timer : MonoBehaviour
{
    public float delay_start;
    public AudioSource audioSource;

    public float time { get; private set; }
    public bool isPlaying { get; private set; }
    public bool isPausing { get; private set; }

    /// <summary>
    /// Starts from delay_start; while paused it resumes from where the time stood.
    /// </summary>
    public void Play()
    {
        if (isPausing)
        {
            isPausing = false;
            if (time >= 0f)
            {
                audioSource.Play();
            }
            return;
        }
        time = delay_start;
        isPlaying = true;
        if (time >= 0f)
        {
            audioSource.time = time;
            audioSource.Play();
        }
    }

    public void Pause()
    {
        isPausing = true;
        audioSource.Pause();
    }

    private void Update()
    {
        if (!isPlaying || isPausing)
        {
            return;
        }
        float last = time;
        time += Time.deltaTime;
        if (last < 0f && time >= 0f)
        {
            audioSource.time = time;
            audioSource.Play();
        }
    }
}
