using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract class for the base music note skinner
/// </summary>
public abstract class DefaultNoteSkinner : INoteSkinner
{
    // Inner variables that offer the changing factors in the path for all the note skinners
    protected string special;
    /// <summary>
    /// Both fields are set by subclass constructors and form part of every resource path.
    /// </summary>
    protected string size;

    /// <summary>
    /// Caches loaded sprites by path, and a sprite that was not found is cached as null too.
    /// </summary>
    private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

    public void LoadMelodyNote(SpriteRenderer body, SpriteRenderer tail, SpriteRenderer tailTop, BeatLengthType beatLength, int semitone)
    {
        // Accidentals get a grey tint, and nothing in this method ever resets the color.
        if (Notes.IsAccidental(semitone))
        {
            body.color = Color.grey;
        }

        // Only the pitch class is used, so semitones 0 and 12 give the same tone.
        string tone = Notes.Name(Notes.SemitoneToTone(semitone % 12));

        string postfix;
        // Lengths longer than a quarter use the " Long" body sprite.
        if (beatLength > BeatLengthType.Quarter)
        {
            postfix = " Long";
        }
        else
        {
            postfix = "";
        }

        // Example: the Large size with Face gives "Note Textures/Body/Face Large/C Long Face
        // Large".
        string path = string.Format("Note Textures/Body/{1}{0}/{2}{3} {1}{0}", size, special, tone, postfix);
        body.sprite = Load(path);

        SetTail(tail, tailTop, beatLength);
    }

    /*
     * Loads the correct body and tail of a rhythm note based on the duration provided
     */
    public void LoadRhythmNote(SpriteRenderer body, SpriteRenderer tail, SpriteRenderer tailTop, BeatLengthType beatLength)
    {
        string tone = "Base";
        string postfix;
        if (beatLength > BeatLengthType.Quarter)
        {
            postfix = " Long";
        }
        else
        {
            postfix = "";
        }

        string path = string.Format("Note Textures/Body/{1}{0}/{2}{3} {1}{0}", size, special, tone, postfix);
        body.sprite = Load(path);

        SetTail(tail, tailTop, beatLength);
    }

    /*
     * Loads the correct tail for a note based on the beatLength Type provided
     */
    private void SetTail(SpriteRenderer tail, SpriteRenderer tailTop, BeatLengthType beatLengthType)
    {
        string tailPath, tailTopPath;
        // Only lengths up to a half get a tail, and longer notes have both tail sprites
        // cleared.
        if (beatLengthType <= BeatLengthType.Half) // half note or shorter -> has tails
        {
            var closest = beatLengthType.ClosestNonTupletType();
            string type = null;
            //Half does not exist, use Quarter instead
            if (closest == BeatLengthType.Half)
                type = "Quarter";
            else
                type = closest.ToString();
            tailPath = string.Format("Note Textures/Tail/{0}/Tail {0}", size);
            tailTopPath = string.Format("Note Textures/Tail/{0}/TailTop {1} {0}", size, type);
        }
        else // no tails
        {
            // This marker makes Load return null and never reaches Resources.
            tailPath = "Null";
            tailTopPath = "Null";
        }

        tail.sprite = Load(tailPath);
        tailTop.sprite = Load(tailTopPath);
    }

    private Sprite Load(string path)
    {
        // Skips the lookup so the renderers end up with no sprite.
        if (path == "Null") return null;

        Sprite sprite;
        if (!this.cache.TryGetValue(path, out sprite))
        {
            sprite = Resources.Load<Sprite>(path);
            this.cache[path] = sprite;
        }

        return sprite;
    }
}

/// <summary>
/// Face note skinner. Inherits methods from the DefaultNoteSkinner which sets up the correct path stuff
/// </summary>
public class FaceNoteSkinner : DefaultNoteSkinner
{
    public FaceNoteSkinner()
    {
        this.special = "Face ";
        this.size = "Large";
    }
}

/// <summary>
/// Large Sized note skinner. Inherits methods from the DefaultNoteSkinner which sets up the correct path stuff
/// </summary>
public class LargeNoteSkinner : DefaultNoteSkinner
{
    public LargeNoteSkinner()
    {
        this.special = "";
        this.size = "Large";
    }
}

/// <summary>
/// Medium Sized note skinner. Inherits methods from the DefaultNoteSkinner which sets up the correct path stuff
/// </summary>
public class MediumNoteSkinner : DefaultNoteSkinner
{
    public MediumNoteSkinner()
    {
        this.special = "";
        this.size = "Medium";
    }
}

/// <summary>
/// Small Sized note skinner. Inherits methods from the DefaultNoteSkinner which sets up the correct path stuff
/// </summary>
public class SmallNoteSkinner : DefaultNoteSkinner
{
    public SmallNoteSkinner()
    {
        this.special = "";
        this.size = "Small";
    }
}
