/*
 * Turns the first MIDI track into timed key events for the rhythm game. Initialize must run after
 * midi is set. It maps note-on events naming D or F in the normal or hold octave to NORMAL or HOLD
 * keys, and CreateNewHoldKey pairs each HOLD key with a NOTE_OFF end key that shares its trail id.
 * When parsing finishes, it flags the GameManager as loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using NAudio.Midi;
using System.Text.RegularExpressions;

public class MidiParser : MonoBehaviour {

	[System.Serializable]
	public class MidiKeyEvent {
		public float time;
		public string note;
		public NoteKeyClass.NoteTypes noteType;
		public int trailId;
	}

	public MidiFile midi;
	public bool midiEventsLoaded;
	public int currentKeyNote;
	public List<MidiKeyEvent> midiKeyEvents;
	public int numTrails;

	/// <summary>
	/// Static so other screens can read the count; only NORMAL and HOLD start keys add to it, never
	/// the NOTE_OFF end keys.
	/// </summary>
	public static int numKeys = 0;

	private MidiKeyEvent lastKeyAdded = null;

	public void Initialize() {

		midiEventsLoaded = false;
		currentKeyNote = 0;
		numTrails = 0;

		numKeys = 0;
		midiKeyEvents = new List<MidiKeyEvent>();

		List<TempoEvent> tempoEvents = new List<TempoEvent>();

	
		int ticksPerQuarter = midi.DeltaTicksPerQuarterNote;

		Debug.Log("DeltaTicksPerQuarterNote: "+ticksPerQuarter);

		lastKeyAdded = null;

		foreach(MidiEvent midiEvent in midi.Events[0]) {

			// A null event ends the method here, before midiEventsLoaded or the GameManager flags
			// are set.
			if (midiEvent == null) {
				return;
			}

			// The cast throws for any event that is not a TempoEvent, and the empty catch skips
			// it.
			try{
				TempoEvent lastTempoEvent = (TempoEvent)midiEvent;
				tempoEvents.Add (lastTempoEvent);
			}catch{
			}

			if (midiEvent.CommandCode == MidiCommandCode.MetaEvent) {

			} else {

				if (midiEvent.CommandCode == MidiCommandCode.NoteOn && !midiEvent.ToString ().Contains ("Off")) {

					bool keyAssigned = false;

					MidiKeyEvent keyToAdd = new MidiKeyEvent();
					// Ticks become quarter notes times musicBpmTick: AbsoluteTime 960 with 480
					// ticks per quarter gives 2 × musicBpmTick, and the float cast keeps any
					// fraction.
					keyToAdd.time = (float)midiEvent.AbsoluteTime/ticksPerQuarter*GameManager.instanceRef.rhythmGame.musicBpmTick;
					keyToAdd.noteType = NoteKeyClass.NoteTypes.NORMAL;
					keyToAdd.note = "OFF";

					if (midiEvent.ToString ().Contains ("D"+AppConfig.noteOctaveNormal)) {
						keyToAdd.note = "D"+AppConfig.noteOctaveNormal;
						keyAssigned = true;
					}else if (midiEvent.ToString ().Contains ("F"+AppConfig.noteOctaveNormal)) {
						keyToAdd.note = "F"+AppConfig.noteOctaveNormal;
						keyAssigned = true;
					}

					// Runs after the normal-octave check, so a hold-octave match overwrites the
					// note and sets HOLD.
					if (midiEvent.ToString ().Contains ("D" + AppConfig.noteOctaveHold)) {
						keyToAdd.note = "D" + AppConfig.noteOctaveHold;
						keyToAdd.noteType = NoteKeyClass.NoteTypes.HOLD;
						keyAssigned = true;
					} else if (midiEvent.ToString ().Contains ("F" + AppConfig.noteOctaveHold)) {
						keyToAdd.note = "F" + AppConfig.noteOctaveHold;
						keyToAdd.noteType = NoteKeyClass.NoteTypes.HOLD;
						keyAssigned = true;
					}

				

					if(keyToAdd.note != "OFF" && keyAssigned){
						midiKeyEvents.Add (keyToAdd);
						lastKeyAdded = keyToAdd;
						numKeys++;

						if (keyToAdd.noteType == NoteKeyClass.NoteTypes.HOLD) {
							// The last run of digits in the event's text is read as the hold
							// length in ticks.
							string[] values = Regex.Split(midiEvent.ToString (), @"\D+");
							int keyLength = int.Parse(values[values.Length-1]);

							CreateNewHoldKey (midiEvent, ticksPerQuarter, keyLength);
						}

					}



				}
			}

		}

		Debug.Log("Midi file parsed: "+midi.Tracks);
		GameManager.instanceRef.midiLoaded = true;
		midiEventsLoaded = true;
		GameManager.instanceRef.OnlineModeSendImReady ();

	}

	/// <summary>
	/// Relies on lastKeyAdded being the HOLD start just added. Start 480 plus length 240 at 480
	/// ticks per quarter gives an end time of 1.5 × musicBpmTick. Trail ids count up from 1, so 0
	/// means no trail. The end key is appended right after its start, so it can sit before later
	/// keys that start earlier.
	/// </summary>
	void CreateNewHoldKey (MidiEvent lastKey, int ticksPerQuarter, int keyLenght){

		if (lastKeyAdded != null) {
			MidiKeyEvent holdEndKey = new MidiKeyEvent();
			holdEndKey.time = (float)(lastKey.AbsoluteTime+keyLenght)/ticksPerQuarter*GameManager.instanceRef.rhythmGame.musicBpmTick;
			numTrails++;
			lastKeyAdded.trailId = numTrails;
			holdEndKey.trailId = numTrails;

			holdEndKey.noteType = NoteKeyClass.NoteTypes.NOTE_OFF;
			holdEndKey.note = lastKeyAdded.note;
			midiKeyEvents.Add (holdEndKey);

			return;


		}

	}
}
