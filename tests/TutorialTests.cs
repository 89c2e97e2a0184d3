/*
 * Checks MIDI chart conversion, the basic gameplay tutorial screen and two walkthroughs. The
 * lessons switch the game to 3-key Easy, so the mode and difficulty are captured at construction
 * and put back in Dispose. Convert writes a 120 bpm MIDI file from (beat, length in beats, note,
 * velocity) tuples and converts it into SequenceData.keyMetas. Play acts as a player frame by
 * frame, pressing, holding and releasing lanes and clicking explanations. Boot reaches a fresh
 * device account through the boot scene, which the walkthroughs use for completion state and
 * rewards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Step = BasicGamePlayTutorial.Step;

public class TutorialTests : EngineTest
{
    // The lessons play 3-key Easy; other tests expect the mode they found.
    readonly Lane mode = TheGame.Mode;
    readonly Difficulty difficulty = TheGame.Difficulty;

    public override void Dispose()
    {
        // Restored before the base teardown runs.
        TheGame.Mode = mode;
        TheGame.Difficulty = difficulty;
        base.Dispose();
    }

    static List<KeyMeta> Convert(params (float beat, float beats, int note, int velocity)[] notes)
    {
        string path = Path.Combine(Application.persistentDataPath, "chart.mid");
        Scenes.WriteMidi(path, 120, notes);
        // The mode is set and SequenceData reset before conversion, and the returned list is
        // SequenceData.keyMetas itself.
        TheGame.Set3KeyEasy();
        SequenceData.Start();
        MidiConvert.Convert(new MidiFile(path, false));
        return SequenceData.keyMetas;
    }

    /// <summary>Boots to this test's own device account (message boxes need the boot object).</summary>
    static void Boot()
    {
        TestServer.Start();
        ServerSettings.ResolvedServerEndPoint[0] = AccountPortal.CurrentAccountID = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning));
    }

    [Fact]
    public void MidiConvertMakesKeysLanesTypesAndChains()
    {
        // The multiplier is raised only for this conversion and then set back to 0.
        Calibrate.SystemDelayPeriodMultiplier = 0.5f;
        var keys = Convert((0, 0.5f, 24, 10), (1, 0.5f, 35, 30), (2, 1.5f, 31, 90), (5, 0.25f, 40, 50), (5.5f, 0.25f, 41, 70));
        Calibrate.SystemDelayPeriodMultiplier = 0f;

        // At 120 bpm a beat lasts 0.5 s, and a multiplier of 0.5 gives a system delay of 0.25 s.
        Assert.Equal((120f, 0.5f, 0.25f), (SequenceData.bpm, SequenceData.period, TheGame.SystemDelay));
        // Five notes give 11 keys: two single keys, seven keys for the held note and two for the
        // last pair.
        Assert.Equal(11, keys.Count);
        // C, B (lane 6 folded onto 3 lanes) and G; velocity 10, 30, 90 give types 1, 2, 5.
        Assert.Equal(new[] { (0f, 0, 1f), (1f, 0, 2f), (2f, 1, 5f) }, keys.Take(3).Select(k => (k.beat, k.line, k.value2)));
        Assert.False(keys[0].isChained || keys[1].isChained);
        // The 1.5-beat hold of the main octave: 6 quarter steps, keys 2 to 8 in one chain.
        Assert.Equal(new[] { 2, 2.25, 2.5, 2.75, 3, 3.25, 3.5 }, keys.Skip(2).Take(7).Select(k => Math.Round(k.beat, 3)));
        // All seven keys of the hold share root 2, end 8, count 7 and lane 1.
        Assert.All(keys.Skip(2).Take(7), k => Assert.Equal((true, 2, 8, 7, 1), (k.isChained, k.rootId, k.endId, k.chainKeysCount, k.line)));
        Assert.Equal(Enumerable.Range(0, 7), keys.Skip(2).Take(7).Select(k => k.indexInChain));
        // Keys link as a list: key 2 has no parent and child 3, and key 5 has child 6.
        Assert.Equal((3, -1, 6), (keys[2].childId, keys[2].parentId, keys[5].childId));
        // Short notes of octave 3 half a beat apart chain: E on lane 2, F on lane 0.
        Assert.Equal((9, 10, 2, 9, 1), (keys[10].rootId, keys[9].endId, keys[9].line, keys[10].parentId, keys[10].indexInChain));
        Assert.Equal((3f, 4f, 0), (keys[9].value2, keys[10].value2, keys[10].line));
    }

    [Fact]
    public void MidiConvertChainRules()
    {
        // More than a beat apart: two chains; a lone key is no chain; velocity 100+ leaves the type.
        var keys = Convert((0, 0.25f, 36, 50), (0.5f, 0.25f, 38, 50), (2, 0.25f, 40, 50), (2.5f, 0.25f, 36, 50), (4, 0.25f, 36, 110));
        // Beats 0 and 0.5 chain as 0 to 1, and beats 2 and 2.5 as 2 to 3. The 1.5-beat gap splits
        // them, and the lone key at beat 4 has root and end -1.
        Assert.Equal(new[] { 0, 0, 2, 2, -1 }, keys.Select(k => k.rootId));
        Assert.Equal(new[] { 1, 1, 3, 3, -1 }, keys.Select(k => k.endId));
        Assert.False(keys[4].isChained);
        // Velocity 110 gives type 0, while velocity 50 gives type 3.
        Assert.Equal((0f, 3f), (keys[4].value2, keys[3].value2));

        // Notes ended by NoteOns of velocity 0 make one key each.
        var events = new MidiEventCollection(0, 480);
        events.AddTrack();
        events.AddEvent(new TempoEvent(500000, 0), 0);
        foreach (long time in new long[] { 0, 240 })
        {
            events.AddEvent(new NoteOnEvent(time, 1, 36, 50, 0), 0);
            events.AddEvent(new NoteEvent(time + 120, 1, MidiCommandCode.NoteOn, 36, 0), 0);
        }
        events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 360), 0);
        // The collection is prepared before export.
        events.PrepareForExport();
        string path = Path.Combine(Application.persistentDataPath, "ends.mid");
        MidiFile.Export(path, events);
        SequenceData.Start();
        MidiConvert.Convert(new MidiFile(path, false));
        Assert.Equal(new[] { 0f, 0.5f }, SequenceData.keyMetas.Select(k => k.beat));
    }

    /// <summary>Plays as the host: taps each key as it reaches the bar (those in early 0.1 s before, not those in skip), holds chains, clicks explanations.</summary>
    static List<Step> Play(TutorialScreen screen, int[] early, params int[] skip)
    {
        var tutorial = screen.tutorial;
        var holding = new Dictionary<int, int>();
        var steps = new List<Step>();
        // Up to 3000 frames are played, stopping early at Finish.
        for (int frame = 0; frame < 3000 && tutorial.step != Step.Finish; frame++)
        {
            // A pause with the pointer hidden is taken as an explanation waiting for a click.
            if (screen.timer.isPausing && !tutorial.pointer.activeSelf)
            {
                tutorial.SendMessage("Click");
            }
            foreach (KeyMeta key in SequenceData.keyMetas)
            {
                bool body = key.isChained && key.indexInChain > 0;
                // Only plain keys and chain heads are pressed, once each, when timeAway is
                // non-zero and under 0.1 s for early keys or 0.02 s otherwise. Skipped ids are
                // never pressed, so they end as misses.
                if (!body && !key.runtime.isHit && !key.runtime.isMiss && key.runtime.timeAway != 0f && key.runtime.timeAway < (early.Contains(key.id) ? 0.1f : 0.02f) && !skip.Contains(key.id))
                {
                    screen.tapBarScript.Press(key.line);
                    // The lane is held until that key, or the chain's end key, is hit or missed.
                    holding[key.line] = key.isChained ? key.endId : key.id;
                }
            }
            // Copied with ToList because entries are removed from the dictionary inside the loop.
            foreach (var held in holding.Where(h => SequenceData.keyMetas[h.Value].runtime.isHit || SequenceData.keyMetas[h.Value].runtime.isMiss).ToList())
            {
                screen.tapBarScript.Release(held.Key);
                holding.Remove(held.Key);
            }
            Host.Frames(1);
            // A step is added only when it differs from the last one, so the list shows each step
            // change once.
            if (steps.LastOrDefault() != tutorial.step) steps.Add(tutorial.step);
        }
        return steps;
    }

    [Fact]
    public void TutorialScreenTeachesTheLessonToTheEndAndQuitsHome()
    {
        // A new account id for this test's tutorial state.
        AccountPortal.CurrentAccountID = Guid.NewGuid().ToString("N");
        Scenes.RegisterTutorialScenes();
        SceneManager.LoadScene("HomeScreen");
        Host.Frames(2);
        Assert.True(GameObject.Find("ThemeSong").GetComponent<AudioSource>().isPlaying);
        Scenes.TutorialLauncher();
        // Forty frames after launching, the home screen is still active.
        Host.Frames(40);
        Assert.Equal("HomeScreen", SceneManager.GetActiveScene().name);
        Host.Frames(8);
        // Eight frames later the tutorial screen is running with 3 lanes, and the theme song
        // object is gone.
        Assert.Equal(("TutorialScreen", 3), (SceneManager.GetActiveScene().name, TheGame.Lanes));
        Assert.Null(GameObject.Find("ThemeSong"));

        var screen = UnityEngine.Object.FindObjectOfType<TutorialScreen>();
        Assert.False(screen.quitButton.activeSelf);
        // Keys 0 and 17 are tapped early, and 7 and 35 are never tapped.
        var steps = Play(screen, new[] { 0, 17 }, 7, 35);
        // Every step in play order (note 0, tapped early, passes its prompt A1_2 within a frame); the hold
        // at 17 was tapped early too, note 7 and the hold at 35 were missed, the others played.
        Assert.Equal(Enum.GetValues<Step>().Skip(1).Where(step => step != Step.A1_2), steps);
        Assert.True(SequenceData.keyMetas[7].runtime.isMiss && SequenceData.keyMetas[35].chain.isMiss);
        Assert.True(SequenceData.keyMetas[0].runtime.isHit && SequenceData.keyMetas[17].chain.isCompleted);
        Assert.True(SequenceData.keyMetas[8].chain.isCompleted && SequenceData.keyMetas[44].chain.isCompleted);
        Assert.True(screen.quitButton.activeSelf && Tutorial.WasTutorialCompleted(TutorialType.BasicGamePlay));

        // Once finished, the quit button is there at once and the lesson starts again; Quit goes home.
        SceneManager.LoadScene("TutorialScreen");
        Host.Frames(2);
        screen = UnityEngine.Object.FindObjectOfType<TutorialScreen>();
        Assert.True(screen.quitButton.activeSelf);
        Assert.Equal(Step.A, screen.tutorial.step);
        screen.SendMessage("QuitCallback");
        Host.Frames(2);
        Assert.Equal("HomeScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SongSelectWalkthroughFollowsTheMainMenuOneClickByClick()
    {
        Boot();
        var walkthrough = Scenes.SongSelectWalkthrough();
        Host.Frames(1);
        // Before the main menu tutorial is complete, the walkthrough shows nothing.
        Assert.False(walkthrough.SongSelectExplain.activeSelf);

        UnityEngine.Object.Destroy(walkthrough.gameObject);
        Tutorial.SaveTutorialComplete(TutorialType.MainMenu);
        walkthrough = Scenes.SongSelectWalkthrough();
        // With filter_all hidden, the filter explanation uses its discover variant.
        walkthrough.filter_all.SetActive(false);
        var button = new GameObject("SongButton").AddComponent<BoxCollider>();
        Host.Frames(1);
        Assert.True(walkthrough.SongSelectExplain.activeSelf && walkthrough.IsGoingToShow());
        // While the walkthrough shows, the BoxCollider is disabled.
        Assert.False(button.enabled);

        walkthrough.SendMessage("Click");
        Assert.False(walkthrough.SongSelectExplain.activeSelf);
        Assert.True(walkthrough.IndividualFilterExplain.activeSelf && walkthrough.IndividualFilterExplain_discover.activeSelf);
        Assert.False(walkthrough.IndividualFilterExplain_all.activeSelf);
        // The overlay sits 0.13 below the discover filter, to 4 decimal places.
        Assert.Equal(walkthrough.filter_discover.transform.position.y - 0.13f, walkthrough.IndividualFilterExplain_discover.transform.position.y, 4);
        // The overlays in click order; each one must be shown before its click and hidden after
        // it.
        var overlays = new[] { walkthrough.IndividualFilterExplain, walkthrough.SelectSongExplain, walkthrough.SongPageExplain, walkthrough.SearchSongExplain, walkthrough.ProfileExplain, walkthrough.CurrencyExplain, walkthrough.PreparePickSongExplain };
        foreach (var overlay in overlays)
        {
            Assert.True(overlay.activeSelf);
            walkthrough.SendMessage("Click");
            Assert.False(overlay.activeSelf);
        }
        // The last click enables the collider again and saves the song select tutorial as
        // complete.
        Assert.True(button.enabled && Tutorial.WasTutorialCompleted(TutorialType.SongSelect));
        // Once completed, a new walkthrough will not show.
        Assert.False(Scenes.SongSelectWalkthrough().IsGoingToShow());
    }

    [Fact]
    public void PreGameWalkthroughFollowsSongSelectAndCompletesItsAchievement()
    {
        Boot();
        var walkthrough = Scenes.PreGameWalkthrough();
        Host.Frames(1);
        // Before song select is complete, the pre-game walkthrough stays hidden.
        Assert.False(walkthrough.PreGameDialogExplain.activeSelf);

        UnityEngine.Object.Destroy(walkthrough.gameObject);
        Tutorial.SaveTutorialComplete(TutorialType.SongSelect);
        walkthrough = Scenes.PreGameWalkthrough();
        Host.Frames(1);
        foreach (var overlay in new[] { walkthrough.PreGameDialogExplain, walkthrough.ItemWindowExplain, walkthrough.DescriptionWindowExplain, walkthrough.TrophyWindowExplain, walkthrough.PrepareStartGameExplain, walkthrough.ThankYou })
        {
            Assert.True(overlay.activeSelf);
            walkthrough.SendMessage("Click");
            Assert.False(overlay.activeSelf);
        }
        Assert.True(Tutorial.WasTutorialCompleted(TutorialType.PreGameDialog));
        // Finishing the walkthrough brings up a reward message box, which may appear some frames
        // later.
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMsgBox>() != null));
        var box = UnityEngine.Object.FindObjectOfType<UIMsgBox>();
        Assert.Equal("Tutorial complete!\n+50 ThapCoin", box.message.text);
        // The 50 ThapCoin reward for tutorial_pregame raises the 100 ThapCoin held after boot to
        // 150.
        Assert.Equal(150, AccountPortal.CurrentAccountThapCoin);
        Assert.True(AccountAchievementsTable.Instance.IsCompleted("tutorial_pregame"));
    }
}
