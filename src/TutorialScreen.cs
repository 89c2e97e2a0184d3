/*
 * Runs the basic gameplay tutorial over a fixed MIDI chart. Awake loads the chart and pins tempo,
 * timing and speed, Start injects the tutorial and starts the timer, and Update advances the
 * tutorial by polling note state each frame. Update compares tutorial.step with the state of
 * specific note ids and calls Tutorial.Signal with a step key and, for prompts, the note's
 * GameObject. hitNoteIds remembers notes already reported, so a condition that stays true across
 * frames signals only once. The quit button appears at once if the tutorial was completed before,
 * otherwise after five seconds.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

public class TutorialScreen : MonoBehaviour
{
	public BasicGamePlayTutorial tutorial;
	public LineGameVis gameVis;
	public AudioSource audioSource;
	public TextAsset midi;
	public Gameplay_Timer timer;
	public TapBarScript tapBarScript;
	public Texture2D tapBarTexture;
	public Texture2D keyMeshTexture;
	public GameObject quitButton;
	public UILabel tutorialText;
	public UILabel quitText;

	/// <summary>
	/// Holds note ids and chain end ids already reported to the tutorial. It is checked before
	/// signalling, so a hit or miss flag that stays set is not signalled on every frame.
	/// </summary>
	private List<int> hitNoteIds = new List<int>();

	private void Awake()
	{
		gameVis.DisableCountDown();
		tapBarScript.tapButtonTexture = tapBarTexture;
		gameVis.keyMeshTexture = keyMeshTexture;
		gameVis.SetKeyMaterialV1();

		ThemeSong.StopAndUnloadThemeSong();
		// Players who already finished this tutorial can leave immediately. Others see the quit
		// button only after the ShowQuit delay.
		if (Tutorial.WasTutorialCompleted(TutorialType.BasicGamePlay))
		{
			quitButton.SetActive(true);
		}
		else
		{
			quitButton.SetActive(false);
			StartCoroutine(ShowQuit());
		}

		SequenceData.Start();
		// MidiFile parses the stream in its constructor, so the reader and stream can be
		// closed before MidiConvert uses the parsed file.
		MemoryStream stream = new MemoryStream(midi.bytes);
		BinaryReader reader = new BinaryReader(stream);
		NAudio.Midi.MidiFile midiFile = new NAudio.Midi.MidiFile(stream, false);
		reader.Close();
		stream.Close();
		stream.Dispose();
		MidiConvert.Convert(midiFile);
		SetNote.Apply(null);
		// Tempo is fixed at 122 BPM, so period is 60 / 122 ≈ 0.492 seconds per beat.
		SequenceData.bpm = 122f;
		SequenceData.period = 60f / SequenceData.bpm;
		// Timing correction and speed are pinned here rather than taken from current settings.
		TheGame.TimingCorrection = 0f;
		gameVis.speedMultiplier.FixSpeed(1f);
	}

	private void Start()
	{
		Tutorial.TryInject(TutorialType.BasicGamePlay, true);
		SetLocaleText();
		// The start delay is set before Play so it applies to this run.
		timer.delay_start = -2f;
		timer.Play();
	}

	private void SetLocaleText()
	{
		tutorialText.text = Locale.Strings.tutorial;
		quitText.text = Locale.Strings.quit;
	}

	private IEnumerator ShowQuit()
	{
		yield return new WaitForSeconds(5f);
		quitButton.SetActive(true);
	}

	private void QuitCallback()
	{
		SceneManager.LoadSceneAsync(typeof(HomeScreen).Name);
	}

	private void Update()
	{
		// Each block pairs a step with a condition on a note, where ids are positions in
		// SequenceData.keyMetas for this chart. Approach prompts fire within 1 second of a note,
		// final prompts within 0.02 seconds, and the timer pauses within 2 seconds of a section's
		// first note.
		if (tutorial.step == BasicGamePlayTutorial.Step.A && IsNear(0, 1f))
		{
			Tutorial.Signal(Gob(0), "A1_1");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.A1_1 && IsNear(0, 0.02f))
		{
			Tutorial.Signal(Gob(0), "A1_2");
		}
		// Note 0 counts whether it is hit or missed, so the tutorial moves on either way.
		if (tutorial.step == BasicGamePlayTutorial.Step.A1_2 && IsHitOrMiss(0))
		{
			hitNoteIds.Add(0);
			Tutorial.Signal(null, "A1_3");
		}
		// Notes 1 to 3 are drilled one at a time. While the timer runs, a note within 0.02 s that
		// is not yet hit raises the prompt. While paused, the note's first hit or miss is reported
		// once. A hit on note 3 moves the tutorial to A2.
		for (int i = 1; i <= 3; i++)
		{
			if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.A1_4 && IsNear(i, 0.02f) && !IsHit(i))
			{
				Tutorial.Signal(Gob(i), "A1_4");
			}
			if (timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.A1_4 && IsHitOrMiss(i) && !hitNoteIds.Contains(i))
			{
				hitNoteIds.Add(i);
				Tutorial.Signal(null, "A1_4_hit");
			}
			if (tutorial.step == BasicGamePlayTutorial.Step.A1_4 && i == 3 && IsHit(3))
			{
				Tutorial.Signal(null, "A2");
			}
		}
		// The !isPausing guard makes Pause run once when note 4 comes within 2 seconds, not on
		// every frame of that window.
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.A2 && IsNear(4, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.A3 && IsHitOrMiss(7))
		{
			Tutorial.Signal(null, "A3");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.A4 && IsNear(8, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B && IsNear(8, 1f))
		{
			Tutorial.Signal(Gob(8), "B1_1");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_2 && IsNear(8, 0.02f))
		{
			Tutorial.Signal(Gob(8), "B1_2");
		}
		// For chains, the root id is recorded at the chain's first hit, and the end id (endId) is
		// recorded when the chain is missed or completed. Both end branches test the same end id,
		// so only the first of them signals. For example, if chain 8 is missed and later flagged
		// complete, B1_3_end is still sent only once.
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_3 && IsHitChainRoot(8) && !hitNoteIds.Contains(8))
		{
			hitNoteIds.Add(8);
			Tutorial.Signal(null, "B1_3_begin");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_3 && IsMissChain(8) && !hitNoteIds.Contains(GetChainEndId(8)))
		{
			hitNoteIds.Add(GetChainEndId(8));
			Tutorial.Signal(null, "B1_3_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_3 && IsHitChainEnd(8) && !hitNoteIds.Contains(GetChainEndId(8)))
		{
			hitNoteIds.Add(GetChainEndId(8));
			Tutorial.Signal(null, "B1_3_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_4 && IsNear(17, 0.02f))
		{
			Tutorial.Signal(Gob(17), "B1_4");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_5 && IsHitChainRoot(17) && !hitNoteIds.Contains(17))
		{
			hitNoteIds.Add(17);
			Tutorial.Signal(null, "B1_5_begin");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_5 && IsMissChain(17) && !hitNoteIds.Contains(GetChainEndId(17)))
		{
			hitNoteIds.Add(GetChainEndId(17));
			Tutorial.Signal(null, "B1_5_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B1_5 && IsHitChainEnd(17) && !hitNoteIds.Contains(GetChainEndId(17)))
		{
			hitNoteIds.Add(GetChainEndId(17));
			Tutorial.Signal(null, "B1_5_end");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.B2 && IsNear(26, 2f))
		{
			timer.Pause();
		}
		// Chain 35 ends step B3 whether it is missed or completed.
		if (tutorial.step == BasicGamePlayTutorial.Step.B3 && IsMissChain(35) && !hitNoteIds.Contains(GetChainEndId(35)))
		{
			hitNoteIds.Add(GetChainEndId(35));
			Tutorial.Signal(null, "B3");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.B3 && IsHitChainEnd(35) && !hitNoteIds.Contains(GetChainEndId(35)))
		{
			hitNoteIds.Add(GetChainEndId(35));
			Tutorial.Signal(null, "B3");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.B3 && IsNear(44, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C && IsNear(44, 1f))
		{
			Tutorial.Signal(Gob(44), "C1_1");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_2 && IsNear(44, 0.02f))
		{
			Tutorial.Signal(Gob(44), "C1_2");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_3 && IsHitChainRoot(44) && !hitNoteIds.Contains(44))
		{
			hitNoteIds.Add(44);
			Tutorial.Signal(null, "C1_3_begin");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_3 && IsMissChain(44) && !hitNoteIds.Contains(GetChainEndId(44)))
		{
			hitNoteIds.Add(GetChainEndId(44));
			Tutorial.Signal(null, "C1_3_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_3 && IsHitChainEnd(44) && !hitNoteIds.Contains(GetChainEndId(44)))
		{
			hitNoteIds.Add(GetChainEndId(44));
			Tutorial.Signal(null, "C1_3_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_4 && IsNear(46, 0.02f))
		{
			Tutorial.Signal(Gob(46), "C1_4");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_5 && IsHitChainRoot(46) && !hitNoteIds.Contains(46))
		{
			hitNoteIds.Add(46);
			Tutorial.Signal(null, "C1_5_begin");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_5 && IsMissChain(46) && !hitNoteIds.Contains(GetChainEndId(46)))
		{
			hitNoteIds.Add(GetChainEndId(46));
			Tutorial.Signal(null, "C1_5_end");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C1_5 && IsHitChainEnd(46) && !hitNoteIds.Contains(GetChainEndId(46)))
		{
			hitNoteIds.Add(GetChainEndId(46));
			Tutorial.Signal(null, "C1_5_end");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.C2 && IsNear(48, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C3 && IsMissChain(50) && !hitNoteIds.Contains(GetChainEndId(50)))
		{
			hitNoteIds.Add(GetChainEndId(50));
			Tutorial.Signal(null, "C3");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.C3 && IsHitChainEnd(50) && !hitNoteIds.Contains(GetChainEndId(50)))
		{
			hitNoteIds.Add(GetChainEndId(50));
			Tutorial.Signal(null, "C3");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.C3 && IsNear(52, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.D && IsNear(52, 1f))
		{
			Tutorial.Signal(Gob(52), "D1_1");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.D1_2 && IsNear(52, 0.02f))
		{
			Tutorial.Signal(Gob(52), "D1_2");
		}
		// From here, single notes 52, 53 and 55 each report a hit or miss once.
		if (tutorial.step == BasicGamePlayTutorial.Step.D1_3 && IsHitOrMiss(52) && !hitNoteIds.Contains(52))
		{
			hitNoteIds.Add(52);
			Tutorial.Signal(null, "D1_3_hit");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.D1_4 && IsNear(53, 0.02f))
		{
			Tutorial.Signal(Gob(53), "D1_4");
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.D1_5 && IsHitOrMiss(53) && !hitNoteIds.Contains(53))
		{
			hitNoteIds.Add(53);
			Tutorial.Signal(null, "D1_5_hit");
		}
		if (!timer.isPausing && tutorial.step == BasicGamePlayTutorial.Step.D2 && IsNear(54, 2f))
		{
			timer.Pause();
		}
		if (tutorial.step == BasicGamePlayTutorial.Step.D3 && IsHitOrMiss(55) && !hitNoteIds.Contains(55))
		{
			hitNoteIds.Add(55);
			Tutorial.Signal(null, "D3");
		}
	}

	/// <summary>
	/// True when timeAway is below time and not exactly 0. For example, a timeAway of 0.5 passes
	/// IsNear(id, 1f) but fails IsNear(id, 0.02f).
	/// </summary>
	private bool IsNear(int id, float time)
	{
		return TimeAway(id) != 0f && TimeAway(id) < time;
	}

	private float TimeAway(int id)
	{
		return SequenceData.keyMetas[id].runtime.timeAway;
	}

	private int GetChainEndId(int id)
	{
		return SequenceData.keyMetas[id].endId;
	}

	private bool IsHit(int id)
	{
		return SequenceData.keyMetas[id].runtime.isHit;
	}

	/// <summary>
	/// A chain root counts as hit once its chain has at least one hit.
	/// </summary>
	private bool IsHitChainRoot(int id)
	{
		return SequenceData.keyMetas[id].chain.hitCount > 0;
	}

	private bool IsHitChainEnd(int id)
	{
		return SequenceData.keyMetas[id].chain.isCompleted;
	}

	private bool IsHitOrMiss(int id)
	{
		return SequenceData.keyMetas[id].runtime.isHit || SequenceData.keyMetas[id].runtime.isMiss;
	}

	private bool IsMissChain(int id)
	{
		return SequenceData.keyMetas[id].chain.isMiss;
	}

	/// <summary>
	/// Maps a note id to its runtime pool index, then to the pooled key object that the tutorial
	/// points at.
	/// </summary>
	private GameObject Gob(int id)
	{
		int index = SequenceData.keyMetas[id].runtime.gameObjIndex;
		return gameVis.notesPool.GetKey(index).gameObject;
	}
}
