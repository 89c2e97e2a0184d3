/*
 * Turns a parsed MIDI file into game keys stored in SequenceData. Convert first scans every track
 * for tempo to set the beat period. It then walks the note-on events, creating one key per note
 * with a lane taken from its pitch and a type taken from its velocity. Notes held for a beat or
 * more are split into a chain of keys about a quarter beat apart. Short notes outside the main
 * octave are linked into per-octave chains by ChainConnector, which stay open while keys arrive
 * within a beat of each other and are committed when a gap appears or at the end.
 */
using System;
using System.Collections.Generic;
using NAudio.Midi;
using UnityEngine;

public class MidiConvert
{
    /// <summary>
    /// Notes in this octave (note numbers 24 to 35) stay as separate keys unless held, and each
    /// held note here gets a chain of its own.
    /// </summary>
    const int mainOctave = 2;

    public static void Convert (MidiFile midiFile)
    {
        var octaveChains = new Dictionary<int, ChainConnector> ();
        var tracks = new List<string> ();

        //
        // BPM
        //
        float bpm = 1f;
        // When several SetTempo events exist, the last one read wins; with none, bpm stays 1 and
        // the period becomes 60 seconds.
        for (int track = 0; track < midiFile.Tracks; track++) {
            foreach (var midiEvent in midiFile.Events[track]) {
                if (midiEvent.CommandCode == MidiCommandCode.MetaEvent) {
                    var metaEvent = midiEvent as MetaEvent;
                    if (metaEvent.MetaEventType == MetaEventType.SetTempo) {
                        var tempoEvent = midiEvent as TempoEvent;
                        bpm = (float)tempoEvent.Tempo;
                    } else if (metaEvent.MetaEventType == MetaEventType.SequenceTrackName) {
                        var textEvent = midiEvent as TextEvent;
                        tracks.Add (textEvent.Text);
                    }
                }
            }
        }
        // Seconds per beat; 120 bpm gives 0.5.
        float period = 60f / bpm;
        // Multiplying a tick time by this gives beats; with 480 ticks per quarter note, tick 960
        // is beat 2.
        float speed = 1f / midiFile.DeltaTicksPerQuarterNote;
        SequenceData.bpm = bpm;
        SequenceData.period = period;
        TheGame.SystemDelay = Calibrate.SystemDelayPeriodMultiplier * period;
        // Fixing the seed makes any later random choices repeat for the same file.
        UnityEngine.Random.seed = 0;

        //
        // parse midi data
        //
        for (int track = 0; track < midiFile.Tracks; track++) {
            foreach (var midiEvent in midiFile.Events[track]) {
                // A NoteOn of velocity 0 ends a note, as a NoteOff does.
                if (MidiEvent.IsNoteOn (midiEvent)) {
                    var noteOnEvent = midiEvent as NoteOnEvent;
                    float onKeyBeat = noteOnEvent.AbsoluteTime * speed;

                    int key = noteOnEvent.NoteNumber % 12;
                    int octave = noteOnEvent.NoteNumber / 12;

                    int line = 0;
                    switch (key) {
                    case 0:
                        line = 0;
                        break;
                    case 2:
                        line = 1;
                        break;
                    case 4:
                        line = 2;
                        break;
                    case 5:
                        line = 3;
                        break;
                    case 7:
                        line = 4;
                        break;
                    case 9:
                        line = 5;
                        break;
                    case 11:
                        line = 6;
                        break;
                    }
                    line %= TheGame.Lanes;

                    // The returned id indexes SequenceData.keyMetas for every later update of this
                    // key.
                    int onKeyId = SequenceData.CreateKey (onKeyBeat, line, 0f);

                    int impact = noteOnEvent.Velocity;
                    // Velocities are grouped in bands of 20, so 45 gives type 3; velocities of 100
                    // and above leave value2 untouched.
                    if (impact >= 0 && impact < 100) {
                        float type;
                        if (impact <= 19) {
                            type = 1;
                        } else if (impact <= 39) {
                            type = 2;
                        } else if (impact <= 59) {
                            type = 3;
                        } else if (impact <= 79) {
                            type = 4;
                        } else if (impact <= 99) {
                            type = 5;
                        } else {
                            type = 0;
                        }
                        SequenceData.keyMetas[onKeyId].value2 = type;
                    }

                    // One connector per octave, shared by all tracks and kept for the whole
                    // conversion, so notes from different tracks can join one chain.
                    var connect = GetOctaveChainConnector (octaveChains, octave);
                    {
                        // check sub sampling
                        float offKeyBeat;
                        int offKeyId;
                        // The null check comes first so SubSampling never reads a missing
                        // OffEvent.
                        if (noteOnEvent.OffEvent != null &&
                        SubSampling (noteOnEvent, connect,
                                octave, speed,
                                line,
                                onKeyBeat, onKeyId,
                                out offKeyBeat, out offKeyId)) {
                            // A held note is already fully chained, so skipping here keeps it from
                            // being appended a second time below.
                            continue;
                        }
                    }

                    // Short notes in the main octave stay unchained; notes in other octaves extend
                    // their running chain.
                    if (octave != mainOctave) {
                        connect.TryAppendKey (onKeyId);
                    }
                }
            }
        }

        //
        // commit the rest
        //
        foreach (var pair in octaveChains) {
            // Closes chains still open when the events run out; without this their keys would get
            // no root, end or count.
            pair.Value.Commit ();
        }
    }

    /// <summary>
    /// Gathers consecutive key ids into one chain and writes the links into keyMetas: parent and
    /// child links as keys arrive, then root, end and length when committed.
    /// </summary>
    class ChainConnector
    {
        /// <summary>
        /// Id of the chain's first key; Commit resets it to -1.
        /// </summary>
        int root;
        int end;
        List<int> keyIds = new List<int> ();

        public ChainConnector () {}

        /// <summary>
        /// Starts a new chain when this key lies more than one beat from the last one, such as
        /// beats 4 and 5.5, committing the old chain first.
        /// </summary>
        public void TryAppendKey (int keyId)
        {
            if (keyIds.Count == 0) {
                AppendKey (keyId);
            } else {
                float current = SequenceData.keyMetas[keyId].beat;
                float prev = SequenceData.keyMetas[keyIds[keyIds.Count - 1]].beat;
                if (Mathf.Abs (current - prev) > 1f) {
                    Commit ();
                }
                AppendKey (keyId);
            }
        }

        /// <summary>
        /// Appends without the gap check; the first key becomes the root and each later key becomes
        /// the child of the previous one.
        /// </summary>
        public void AppendKey (int keyId)
        {
            if (keyIds.Count == 0) {
                root = keyId;
            }
            if (keyIds.Count > 0) {
                Connect (keyIds[keyIds.Count - 1], keyId);
            }
            // The position is taken before Add, so the root gets index 0.
            SetIndexInChain (keyId, keyIds.Count);
            keyIds.Add (keyId);
        }

        public void Commit ()
        {
            // A lone key gets no root or end, since it was never linked.
            if (keyIds.Count > 1) {
                end = keyIds[keyIds.Count - 1];
                foreach (var keyId in keyIds) {
                    // Runs before Clear below, because SetRootEnd reads keyIds.Count as the chain
                    // length.
                    SetRootEnd (keyId, root, end);
                }
            }
            keyIds.Clear ();
            root = -1;
            end = -1;
        }

        void Connect (int parentId, int childId)
        {
            SequenceData.keyMetas[parentId].isChained = true;
            SequenceData.keyMetas[childId].isChained = true;
            SequenceData.keyMetas[parentId].childId = childId;
            SequenceData.keyMetas[childId].parentId = parentId;
        }

        /// <summary>
        /// chainKeysCount reads the live list, so it is only right while Commit still holds the
        /// full chain.
        /// </summary>
        private void SetRootEnd (int keyId, int rootId, int endId)
        {
            SequenceData.keyMetas[keyId].isChained = true;
            SequenceData.keyMetas[keyId].rootId = rootId;
            SequenceData.keyMetas[keyId].endId = endId;
            SequenceData.keyMetas[keyId].chainKeysCount = keyIds.Count;
        }

        private void SetIndexInChain (int keyId, int indexInChain)
        {
            SequenceData.keyMetas[keyId].indexInChain = indexInChain;
        }
    }

    private static ChainConnector GetOctaveChainConnector (Dictionary<int, ChainConnector> octaveChains, int octave)
    {
        ChainConnector connect;
        if (!octaveChains.TryGetValue (octave, out connect)) {
            connect = new ChainConnector ();
            octaveChains.Add (octave, connect);
        }
        return connect;
    }

    /// <summary>
    /// Returns true after building a chain when the note lasts at least one beat; otherwise returns
    /// false with both outputs set to -1.
    /// </summary>
    private static bool SubSampling (
        NoteOnEvent noteOnEvent,
        ChainConnector connect,
        int octave,
        float speed,
        int line,
        float onKeyBeat, int onKeyId,
        out float offKeyBeat, out int offKeyId)
    {
        offKeyBeat = noteOnEvent.OffEvent.AbsoluteTime * speed;
        if (offKeyBeat - onKeyBeat >= 1f) {
            // Held main-octave notes get a fresh connector that is not stored, so they form their
            // own chain, committed below; in other octaves the note joins the shared octave chain,
            // which stays open.
            if (octave == mainOctave) {
                connect = new ChainConnector ();
            }
            connect.TryAppendKey (onKeyId);
            // The span is cut into whole quarter-beat steps, rounded down, then spread evenly: 1.6
            // beats gives 6 steps of about 0.267, 5 middle keys, then the off key, 7 keys in all.
            int subSampling = (int)((offKeyBeat - onKeyBeat) / 0.25f);
            float delta = (offKeyBeat - onKeyBeat) / subSampling;
            float sampleBeat = onKeyBeat;
            // Stops one step short, because the last point is the off key created below.
            for (int j = 0; j < subSampling - 1; j++) {
                sampleBeat += delta;
                int subSampleKeyId = SequenceData.CreateKey (sampleBeat, line, 0f);
                connect.AppendKey (subSampleKeyId);
            }
            offKeyId = SequenceData.CreateKey (offKeyBeat, line, 0f);
            connect.AppendKey (offKeyId);
            if (octave == mainOctave) {
                connect.Commit ();
            }
            return true;
        } else {
            offKeyBeat = -1;
            offKeyId = -1;
            return false;
        }
    }
}
