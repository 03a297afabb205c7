/*
 * Judges presses against a list of timed notes and rests, strictly in order, and reports each
 * outcome through the public callbacks. currentIndex points at the next event to judge and moves
 * only forward, apart from Reset and SubtractIndexOffset. Press judges a press against that event.
 * Update, called every frame with the same list, lets rests pass, skips notes whose window has
 * closed and fires OnEnd after the last event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RhythmGameplayModule
{
    public float DelayAfterLastNote;
    public float AllowedTimeOffset;

    public Action<int, float, bool> OnHitNote = (a, b, e) => { };
    public Action<int, bool> OnFailNote = (a, b) => { };

    public Action<int> OnIgnoreNote = (a) => { };
    public Action<int> OnHitRest = (a) => { };

    public Action OnKeepPressing = () => { };
    public Action OnEnd = () => { };

    private int currentIndex;
    

    public void Reset()
    {
        this.currentIndex = 0;

        isMousePressed = false;
    }

    /// <summary>
    /// Moves the index back when the caller takes events off the front of the list; it is clamped
    /// at 0 with a warning.
    /// </summary>
    public void SubtractIndexOffset(int offset)
    {
        this.currentIndex -= offset;

        if (this.currentIndex < 0)
        {
            Debug.LogWarning("Current index < 0");

            this.currentIndex = 0;
        }
    }

    bool isMousePressed;

    public void Press(List<LastingEvent> lastingEvents, float currentTime, bool isArtificialPress = false)
    {
        isMousePressed = true;
        
        if (currentIndex >= lastingEvents.Count)
        {
            return;
        }
        
        var lastingEvent = lastingEvents[currentIndex];

        float timeDiff = Mathf.Abs(currentTime - lastingEvent.Time);

        // A press within AllowedTimeOffset of the current event, on either side, uses it up: a hit
        // on a note, or OnFailNote with true on a rest. Outside the window nothing is used up and
        // OnFailNote gets false. E.g. with an offset of 0.2 and a note at 5.0, a press at 5.15 is
        // a hit with a difference of 0.15.
        if (timeDiff < AllowedTimeOffset)
        {
            var isNote = lastingEvent.Type == MusicEventType.Note;

            if (isNote)
            {
                OnHitNote(currentIndex, timeDiff, isArtificialPress);
            }
            else
            {
                OnFailNote(currentIndex, true);
            }

            ++currentIndex;
        }
        else
        {
            OnFailNote(currentIndex, false);
        }
    }

    public void Release()
    {
        isMousePressed = false;
    }

    public void Update(List<LastingEvent> lastingEvents, float currentTime)
    {
        if (isMousePressed)
        {
            OnKeepPressing();
        }

        // The end time is the last event's end plus DelayAfterLastNote; after it, OnEnd fires on
        // every Update, and no event is judged any more.
        if (currentTime > lastingEvents.Last().EndTime() + DelayAfterLastNote)
        {
            OnEnd();

            return;
        }


        if (currentIndex < lastingEvents.Count)
        {
            var time = lastingEvents[currentIndex].Time;
            
            // A rest passes as soon as its start time is reached, without any press.
            if (currentTime > time)
            {
                if (lastingEvents[currentIndex].Type == MusicEventType.Rest)
                {
                    OnHitRest(currentIndex);

                    ++currentIndex;
                }
            }
        }

        if (currentIndex < lastingEvents.Count)
        {
            // An event whose window has closed is ignored; one Update can advance the index at
            // most twice, once for a rest above and once here.
            if (currentTime > lastingEvents[currentIndex].Time + AllowedTimeOffset)
            {
                OnIgnoreNote(currentIndex);

                ++currentIndex;
            }
        }
    }
}
