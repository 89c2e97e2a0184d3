using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gameplay lesson of the tutorial screen. TutorialScreen signals as the practice song's notes
/// come near, are hit or missed; each message moves to the step its next check waits for and shows
/// that step's overlay. A prompt stops the timer with the pointer on the note until the note is
/// played; an explanation stays up with the timer stopped until a Click goes on.
/// </summary>
public class BasicGamePlayTutorial : Tutorial
{
    public enum Step
    {
        Idle,
        A, A1_1, A1_2, A1_3, A1_4, A2, A3, A4,
        B, B1_1, B1_2, B1_3, B1_4, B1_5, B2, B3,
        C, C1_1, C1_2, C1_3, C1_4, C1_5, C2, C3,
        D, D1_1, D1_2, D1_3, D1_4, D1_5, D2, D3,
        Finish
    }

    /// <summary>
    /// Steps whose overlay explains; a Click while the timer stands still goes on to the next step.
    /// </summary>
    static readonly HashSet<Step> explanations = new HashSet<Step>
    {
        Step.A1_3, Step.A2, Step.A4, Step.B1_1, Step.B2, Step.B3, Step.C1_1, Step.C2, Step.C3, Step.D1_1, Step.D2
    };

    public Step step = Step.Idle;
    public Gameplay_Timer timer;
    /// <summary>One overlay per step, by the step's value.</summary>
    public GameObject[] overlays;
    public GameObject pointer;

    /// <summary>
    /// New players get the lesson by themselves; TutorialScreen starts it for the others.
    /// </summary>
    protected override bool IsValidToShow()
    {
        return !Tutorial.WasTutorialCompleted(TutorialType.BasicGamePlay);
    }

    protected override void OnStartTutorial()
    {
        pointer.SetActive(false);
        foreach (GameObject overlay in overlays)
        {
            overlay.SetActive(false);
        }
        Show(Step.A);
    }

    protected override void OnFinalizingTutorial()
    {
        Tutorial.SaveTutorialComplete(TutorialType.BasicGamePlay);
    }

    protected override bool OnReceiveMessage(GameObject sender, string message)
    {
        switch (message)
        {
            case "A1_2":
            case "A1_4":
            case "B1_2":
            case "B1_4":
            case "C1_2":
            case "C1_4":
            case "D1_2":
            case "D1_4":
                // A prompt: the next check waits for the note to be played; A1_4 prompts each of
                // its three notes in the same step.
                Show(message == "A1_4" ? step : step + 1);
                timer.Pause();
                PointAt(sender);
                break;
            case "A1_4_hit":
            case "B1_3_begin":
            case "B1_5_begin":
            case "C1_3_begin":
            case "C1_5_begin":
                Resume();
                break;
            case "B1_1":
            case "C1_1":
            case "D1_1":
                Show(step + 1);
                timer.Pause();
                break;
            case "D1_3_hit":
            case "D1_5_hit":
                Show(step + 1);
                Resume();
                break;
            case "A1_1":
                Show(step + 1);
                PointAt(sender);
                break;
            case "A1_3":
                Show(step + 1);
                pointer.SetActive(false);
                break;
            case "A2":
            case "A3":
            case "B1_3_end":
            case "B1_5_end":
            case "C1_3_end":
            case "C1_5_end":
                Show(step + 1);
                break;
            case "B3":
            case "C3":
                // The free part is done; the overlay stays up for the pause before the next part.
                Show(step);
                break;
            case "D3":
                Show(Step.Finish);
                FinalizeTutorial();
                break;
            default:
                return false;
        }
        return true;
    }

    private void Click()
    {
        if (timer.isPausing && explanations.Contains(step))
        {
            overlays[(int)step].SetActive(false);
            step++;
            Resume();
        }
    }

    private void Show(Step next)
    {
        overlays[(int)step].SetActive(false);
        step = next;
        overlays[(int)step].SetActive(true);
    }

    private void PointAt(GameObject note)
    {
        pointer.SetActive(true);
        pointer.transform.position = note.transform.position;
    }

    private void Resume()
    {
        pointer.SetActive(false);
        timer.Play();
    }
}
