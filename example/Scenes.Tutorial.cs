// The host's part for the tutorials: the TutorialScreen scene (its wired objects and the practice
// song's MIDI, written here with NAudio), the home screen, the launcher and the song-select and
// pre-game walkthrough objects, as Unity's scenes would hold them.
using System;
using System.IO;
using NAudio.Midi;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The practice song (122 bpm) as TutorialScreen's steps name its keys: singles 0-7 on the main
    /// octave, two-beat holds 8-16, 17-25, 26-34 and 35-43, octave-3 pairs chained 44-45, 46-47,
    /// 48-49 and 50-51, singles 52-55.
    /// </summary>
    public static readonly (float beat, float beats, int note, int velocity)[] TutorialSong =
    {
        (4, 0.5f, 24, 50), (8, 0.5f, 26, 50), (10, 0.5f, 28, 50), (12, 0.5f, 24, 50),
        (18, 0.5f, 24, 50), (19, 0.5f, 26, 50), (20, 0.5f, 28, 50), (21, 0.5f, 26, 50),
        (26, 2, 26, 50), (32, 2, 24, 50), (40, 2, 28, 50), (44, 2, 26, 50),
        (54, 0.25f, 36, 50), (54.5f, 0.25f, 36, 50), (58, 0.25f, 38, 50), (58.5f, 0.25f, 38, 50),
        (64, 0.25f, 40, 50), (64.5f, 0.25f, 40, 50), (66, 0.25f, 36, 50), (66.5f, 0.25f, 36, 50),
        (72, 0.5f, 24, 90), (74, 0.5f, 26, 90), (80, 0.5f, 28, 10), (82, 0.5f, 24, 10),
    };

    /// <summary>Writes a one-track MIDI file (480 ticks a beat) of these notes.</summary>
    public static void WriteMidi(string path, int bpm, params (float beat, float beats, int note, int velocity)[] notes)
    {
        // Type-1 MIDI at 480 ticks per quarter note, so one beat of the song tables is 480 ticks;
        // the single track added next is track 0, which gets every event.
        var events = new MidiEventCollection(1, 480);
        events.AddTrack();
        events.AddEvent(new TextEvent("Tutorial", MetaEventType.SequenceTrackName, 0), 0);
        // The tempo is in microseconds per quarter note, with integer division: at 122 bpm,
        // 60000000 / 122 = 491803. A bpm of 0 throws DivideByZeroException.
        events.AddEvent(new TempoEvent(60000000 / bpm, 0), 0);
        long end = 0;
        foreach (var n in notes)
        {
            // The absolute tick is beat × 480 and the length is beats × 480, both truncated; for
            // example (54.5, 0.25) starts at 26160 and lasts 120 ticks. Every note is on channel
            // 1.
            var on = new NoteOnEvent((long)(n.beat * 480), 1, n.note, n.velocity, (int)(n.beats * 480));
            events.AddEvent(on, 0);
            // The note-on only carries its paired off event, so that event has to be added to the
            // track as well.
            events.AddEvent(on.OffEvent, 0);
            // The end tracks the latest note-off so the end-of-track marker comes after every
            // note. For TutorialSong that is beat 82 + 0.5 = 82.5, which is tick 39600.
            end = Math.Max(end, on.OffEvent.AbsoluteTime);
        }
        events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, end), 0);
        // Events were added in on/off pairs rather than in time order, so they are put in order
        // here before Export writes them.
        events.PrepareForExport();
        // Export needs the folder to exist; CreateDirectory does nothing if it is already there.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        MidiFile.Export(path, events);
    }

    /// <summary>Registers the TutorialScreen and HomeScreen scenes; the practice song goes to Resources.</summary>
    public static void RegisterTutorialScenes()
    {
        // The MIDI is written before the scenes are registered. TutorialScreen() later loads it by
        // the name "Tutorial/BasicGamePlay", without its extension.
        WriteMidi(Path.Combine(AppContext.BaseDirectory, "Resources", "Tutorial", "BasicGamePlay.mid"), 122, TutorialSong);
        // Scenes are keyed by the component's type name, and the lambda builds the scene's
        // objects.
        PlayerLoop.RegisterScene(typeof(TutorialScreen).Name, () => TutorialScreen());
        PlayerLoop.RegisterScene(typeof(HomeScreen).Name, () =>
        {
            // The theme is a silent 60-second stereo clip: 44100 × 60 samples per channel.
            new GameObject("HomeScreen").AddComponent<HomeScreen>().themeSong = AudioClip.Create("Theme", 44100 * 60, 2, 44100, false);
        });
    }

    public static TutorialScreenLauncher TutorialLauncher()
    {
        var go = new GameObject("TutorialScreenLauncher");
        // The object stays inactive while its fields are wired, so Unity runs the component's
        // Awake and OnEnable only at SetActive(true), after every field is set. The other builders
        // here follow the same pattern.
        go.SetActive(false);
        var launcher = go.AddComponent<TutorialScreenLauncher>();
        launcher.loading = go.AddComponent<UILabel>();
        go.SetActive(true);
        return launcher;
    }

    public static TutorialScreen TutorialScreen()
    {
        var timer = new GameObject("Timer").AddComponent<Gameplay_Timer>();
        timer.audioSource = timer.gameObject.AddComponent<AudioSource>();
        // A 45-second stereo clip at 44100 Hz. The same AudioSource is handed to the screen below.
        timer.audioSource.clip = AudioClip.Create("Practice", 44100 * 45, 2, 44100, false);

        var visGo = new GameObject("LineGameVis");
        var vis = visGo.AddComponent<LineGameVis>();
        vis.timer = timer;
        vis.notesPool = Child(visGo, "NotesPool").AddComponent<NotesPool>();
        vis.countDown = Child(visGo, "CountDown").AddComponent<UILabel>();
        vis.tapBar = Child(visGo, "TapBar").AddComponent<TapBarScript>();
        // The tap bar and the visualiser hold references to each other.
        vis.tapBar.gameVis = vis;

        var tutorialGo = new GameObject("BasicGamePlayTutorial");
        var tutorial = tutorialGo.AddComponent<BasicGamePlayTutorial>();
        tutorial.timer = timer;
        tutorial.pointer = Child(tutorialGo, "Pointer");
        // There is one overlay per Step name, in the order Enum.GetNames returns them, so
        // overlays[i] lines up with the i-th name. Each overlay gets a BoxCollider.
        var steps = Enum.GetNames(typeof(BasicGamePlayTutorial.Step));
        tutorial.overlays = new GameObject[steps.Length];
        for (int i = 0; i < steps.Length; i++)
        {
            tutorial.overlays[i] = Child(tutorialGo, steps[i]);
            tutorial.overlays[i].AddComponent<BoxCollider>();
        }

        var go = new GameObject("TutorialScreen");
        go.SetActive(false);
        var screen = go.AddComponent<TutorialScreen>();
        screen.tutorial = tutorial;
        screen.gameVis = vis;
        screen.timer = timer;
        screen.tapBarScript = vis.tapBar;
        screen.audioSource = timer.audioSource;
        // This loads the MIDI that RegisterTutorialScenes wrote to Resources/Tutorial.
        screen.midi = Resources.Load<TextAsset>("Tutorial/BasicGamePlay");
        screen.tapBarTexture = new Texture2D(64, 64);
        screen.keyMeshTexture = new Texture2D(32, 32);
        screen.quitButton = Child(go, "QuitButton");
        screen.quitText = screen.quitButton.AddComponent<UILabel>();
        screen.tutorialText = Child(go, "TutorialText").AddComponent<UILabel>();
        go.SetActive(true);
        return screen;
    }

    /// <summary>The song-select walkthrough: one overlay per step (the filter labels under theirs), the filter buttons 0.5 apart.</summary>
    public static SongSelectTutorial SongSelectWalkthrough()
    {
        var go = new GameObject("SongSelectTutorial");
        go.SetActive(false);
        var t = go.AddComponent<SongSelectTutorial>();
        // This counts the filter_ fields seen so far and sets each filter's height.
        int filters = 0;
        foreach (var field in typeof(SongSelectTutorial).GetFields())
        {
            GameObject item;
            if (field.Name.StartsWith("filter_"))
            {
                item = new GameObject(field.Name);
                // The filter buttons sit at y = 3, 2.5, 2, … in the order GetFields lists them.
                item.transform.position = new Vector3(0f, 3f - 0.5f * filters++, 0f);
            }
            else
            {
                // The IndividualFilterExplain_ items are parented under t.IndividualFilterExplain.
                // That field must already be assigned earlier in this same loop, so the field
                // order matters.
                item = Child(field.Name.StartsWith("IndividualFilterExplain_") ? t.IndividualFilterExplain : go, field.Name);
            }
            // Every public field of SongSelectTutorial receives a GameObject, so every one of them
            // must be able to hold one.
            field.SetValue(t, item);
        }
        go.SetActive(true);
        return t;
    }

    /// <summary>The pre-game walkthrough: its six overlays.</summary>
    public static PreGameDialogTutorial PreGameWalkthrough()
    {
        var go = new GameObject("PreGameDialogTutorial");
        go.SetActive(false);
        var t = go.AddComponent<PreGameDialogTutorial>();
        foreach (var field in typeof(PreGameDialogTutorial).GetFields())
        {
            // Each public field becomes a child GameObject named after that field.
            field.SetValue(t, Child(go, field.Name));
        }
        go.SetActive(true);
        return t;
    }
}
