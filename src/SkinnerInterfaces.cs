/*
 * Contracts for giving visual pieces their sprites: note, rest and tuplet-grouping skinners fill
 * the SpriteRenderers they are handed, and long-press handlers expose an on/off switch.
 */
using UnityEngine;

public interface ILongPressHandler
{
    bool Enabled { get; set; }
}

public interface INoteSkinner
{
    void LoadMelodyNote(SpriteRenderer body, SpriteRenderer tail, SpriteRenderer tailTop, BeatLengthType beatLength, int semitone);
    void LoadRhythmNote(SpriteRenderer body, SpriteRenderer tail, SpriteRenderer tailTop, BeatLengthType beatLength);
}

public interface IRestSkinner
{
    void LoadRest(SpriteRenderer body, BeatLengthType beatLength);
}

public interface IUnionSkinner
{
    void LoadUnion(SpriteRenderer union, SpriteRenderer left, SpriteRenderer right);
    void LoadTupletNumber(SpriteRenderer numberRenderer, int number);
}
