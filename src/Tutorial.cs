using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the walkthroughs. A tutorial starts itself when IsValidToShow() says so (or when
/// TryInject forces it), runs until FinalizeTutorial and gets the messages its screen sends through
/// Signal; its overlays send Click to its object. Completion is kept per account in the
/// player settings, where it cannot be edited by hand.
/// </summary>
public abstract class Tutorial : MonoBehaviour
{
    const string Completed = "Completed";

    static Tutorial running;

    private bool started;
    private List<Collider> disabledColliders = new List<Collider>();

    protected abstract bool IsValidToShow();
    protected abstract void OnStartTutorial();
    protected abstract void OnFinalizingTutorial();

    /// <summary>
    /// True when the tutorial used the message.
    /// </summary>
    protected virtual bool OnReceiveMessage(GameObject sender, string message)
    {
        return false;
    }

    private void Start()
    {
        if (!started && IsValidToShow())
        {
            StartTutorial();
        }
    }

    private void StartTutorial()
    {
        started = true;
        running = this;
        OnStartTutorial();
    }

    protected void FinalizeTutorial()
    {
        OnFinalizingTutorial();
        if (running == this)
        {
            running = null;
        }
        enabled = false;
    }

    protected void DisableAllColliders()
    {
        DisableAllColliders(null);
    }

    /// <summary>
    /// Disables every enabled collider outside this tutorial's object and outside except, so taps
    /// reach only the walkthrough; RevertCollidersDisablility enables them again.
    /// </summary>
    protected void DisableAllColliders(GameObject except)
    {
        foreach (Collider one in Object.FindObjectsOfType<Collider>())
        {
            if (!one.enabled || IsUnder(one.transform, transform) || (except != null && IsUnder(one.transform, except.transform)))
            {
                continue;
            }
            disabledColliders.Add(one);
            one.enabled = false;
        }
    }

    protected void RevertCollidersDisablility()
    {
        foreach (Collider one in disabledColliders)
        {
            if (one != null)
            {
                one.enabled = true;
            }
        }
        disabledColliders.Clear();
    }

    private static bool IsUnder(Transform child, Transform parent)
    {
        for (Transform t = child; t != null; t = t.parent)
        {
            if (t == parent)
            {
                return true;
            }
        }
        return false;
    }

    static string Key(TutorialType type)
    {
        return "Tutorial_" + type + "_" + AccountPortal.CurrentAccountID;
    }

    public static bool WasTutorialCompleted(TutorialType type)
    {
        return PlayerSettingsTable.Instance.Verify(Key(type), Completed);
    }

    public static void SaveTutorialComplete(TutorialType type)
    {
        PlayerSettingsTable.Instance.Record(Key(type), Completed);
    }

    /// <summary>
    /// The achievement of a walkthrough; one of its own, so the id is also the account's.
    /// </summary>
    public static string GetAchievementId(TutorialType type)
    {
        switch (type)
        {
            case TutorialType.MainMenu:
                return "tutorial_mainmenu";
            case TutorialType.SongSelect:
                return "tutorial_songselect";
            case TutorialType.PreGameDialog:
                return "tutorial_pregame";
            default:
                return "tutorial_gameplay";
        }
    }

    /// <summary>
    /// Starts the scene's tutorial of that type unless it already ran; force starts it even when
    /// IsValidToShow says no (e.g. a player replaying the lesson). False when none started.
    /// </summary>
    public static bool TryInject(TutorialType type, bool force)
    {
        foreach (Tutorial tutorial in Object.FindObjectsOfType<Tutorial>())
        {
            if (tutorial.GetType().Name == type + "Tutorial" && !tutorial.started && (force || tutorial.IsValidToShow()))
            {
                tutorial.StartTutorial();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hands a screen's message to the running tutorial; false when none runs or it did not use it.
    /// </summary>
    public static bool Signal(GameObject sender, string message)
    {
        return running != null && running.OnReceiveMessage(sender, message);
    }
}
