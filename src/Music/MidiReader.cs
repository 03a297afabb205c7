using System.Collections.Generic;
using System.IO;
using NAudio.Midi;
using UnityEngine;

namespace Logic
{
	/// <summary>
	/// Reads a song from a MIDI file in Resources (the file is stored as "name.mid.bytes", so the
	/// path keeps ".mid"). The tempo and the time signatures come from any track, the notes from the
	/// given tracks; the gaps between notes, and after the last one up to the end of the tracks,
	/// become rests, cut at every beat line.
	/// </summary>
	public static class MidiReader
	{
		/// <summary>
		/// MIDI's tempo when a file names none.
		/// </summary>
		private const float DefaultBpm = 120f;
		private const float Tolerance = 0.001f;

		public static Song Load(string path, int[] trackIndices)
		{
			var midi = new MidiFile(new MemoryStream(Resources.Load<TextAsset>(path).bytes), false);
			float ticksPerBeat = midi.DeltaTicksPerQuarterNote;
			var song = new Song();
			var notes = new List<NoteOnEvent>();
			float end = 0f;

			for (int track = 0; track < midi.Tracks; track++)
			{
				bool isNoteTrack = System.Array.IndexOf(trackIndices, track) >= 0;
				foreach (var midiEvent in midi.Events[track])
				{
					end = Mathf.Max(end, midiEvent.AbsoluteTime / ticksPerBeat);
					if (midiEvent is TempoEvent tempo && song.Bpm == 0f)
					{
						song.Bpm = (float)tempo.Tempo;
					}
					else if (midiEvent is NAudio.Midi.TimeSignatureEvent signature)
					{
						// The file holds the lower number as a power of two: 2 is a quarter.
						song.TimeSignatures.Add(new global::TimeSignatureEvent(midiEvent.AbsoluteTime / ticksPerBeat, signature.Numerator, BeatLength.CreateFromPowerOfTwo(1 << signature.Denominator)));
					}
					else if (isNoteTrack && midiEvent is NoteOnEvent note && note.OffEvent != null)
					{
						notes.Add(note);
					}
				}
			}

			if (song.Bpm == 0f)
			{
				song.Bpm = DefaultBpm;
			}
			if (song.TimeSignatures.Count == 0)
			{
				song.TimeSignatures.Add(new global::TimeSignatureEvent(0f, 4, new BeatLength(BeatLengthType.Quarter)));
			}
			song.TimeSignatures.Sort((a, b) => a.Time.CompareTo(b.Time));
			notes.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));

			float time = song.TimeSignatures[0].Time;
			foreach (var note in notes)
			{
				float start = note.AbsoluteTime / ticksPerBeat;
				AddRests(song, time, start);
				var noteEvent = new global::NoteEvent(start, new BeatLength(note.NoteLength / ticksPerBeat), note.NoteNumber, note.Velocity);
				song.LastingEvents.Add(noteEvent);
				time = Mathf.Max(time, noteEvent.EndTime());
			}
			AddRests(song, time, end);
			return song;
		}

		/// <summary>
		/// Fills the silence from start to end with rests that each stay within one beat.
		/// </summary>
		private static void AddRests(Song song, float start, float end)
		{
			while (end - start > Tolerance)
			{
				var signature = song.TimeSignatures.FindLast(ts => ts.Time <= start + Tolerance);
				float beat = signature.BeatUnitLength.Value;
				float nextBeatLine = signature.Time + (Mathf.Floor((start - signature.Time + Tolerance) / beat) + 1) * beat;
				float restEnd = Mathf.Min(end, nextBeatLine);
				song.LastingEvents.Add(new RestEvent(start, new BeatLength(restEnd - start)));
				start = restEnd;
			}
		}
	}
}
