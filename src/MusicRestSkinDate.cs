using UnityEngine;

/// <summary>
/// Base class for the rest skinner. Stores the correct size for the skin value 
/// </summary>
public abstract class DefaultRestSkinner : IRestSkinner
{
    // Variable to keep track of the chosen size from subclasses
    protected string size;

    /*
     * Function that loads the correct rest at runtime based on the beat length provided
     */
    public void LoadRest(SpriteRenderer body, BeatLengthType beatLengthType)
    {
        // Get the closest non tuplet type for the beat.
        BeatLengthType closest = beatLengthType.ClosestNonTupletType();
        // Tuplet lengths fall back to their nearest plain type, since rest sprites exist only for
        // those.
        string type = closest.ToString();

        string path = string.Format("Rest Textures/{0}/Rest {1} {0}", size, type);

        // Not cached here, so every call goes through Resources.Load.
        body.sprite = Resources.Load<Sprite>(path);
    }
}

/// <summary>
/// Large Sized rest skinner. Inherits methods from the DefaultRestSkinner which sets up the correct path stuff
/// </summary>
public class LargeRestSkinner : DefaultRestSkinner
{
    public LargeRestSkinner()
    {
        this.size = "Large";
    }
}

/// <summary>
/// Medium Sized rest skinner. Inherits methods from the DefaultRestSkinner which sets up the correct path stuff
/// </summary>
public class MediumRestSkinner : DefaultRestSkinner
{
    public MediumRestSkinner()
    {
        this.size = "Medium";
    }
}

/// <summary>
/// Small Sized rest skinner. Inherits methods from the DefaultRestSkinner which sets up the correct path stuff
/// </summary>
public class SmallRestSkinner : DefaultRestSkinner
{
    public SmallRestSkinner()
    {
        this.size = "Small";
    }
}
