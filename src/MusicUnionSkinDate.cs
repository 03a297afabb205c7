using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base class for the union skinner; stores the correct size and methods for the concrete children classes.
/// </summary>
public abstract class DefaultUnionSkinner : IUnionSkinner
{
    // Stores the preferred size of the union skinna
    protected string size;

    /// <summary>
    /// Caches loaded sprites by path, including null results for assets that are missing.
    /// </summary>
    private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

    /*
     * Loads the sprites for the union given a union, left unionHalf and right unionHalf
     */
    public void LoadUnion(SpriteRenderer union, SpriteRenderer left, SpriteRenderer right)
    {
        // All three beam pieces share one size folder and ignore the note count.
        string path = string.Format("Note Textures/Union/{0}/Top UnionOf4 {0}", size);
        union.sprite = this.Load(path);
        path = string.Format("Note Textures/Union/{0}/Top UnionOf4&3&2 Left {0}", size);
        left.sprite = this.Load(path);
        path = string.Format("Note Textures/Union/{0}/Top UnionOf4&3&2 Right {0}", size);
        right.sprite = this.Load(path);
    }

    /*
     * On runtime, load the tuplet number that it desires
     */
    public void LoadTupletNumber(SpriteRenderer numberRenderer, int number)
    {
        // Example: number 3 at Small loads "Note Textures/Union/Small/3 Small".
        string path = string.Format("Note Textures/Union/{0}/{1} {0}", size, number);

        numberRenderer.sprite = this.Load(path);
    }

    private Sprite Load(string path)
    {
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
/// Large Sized union skinner. Inherits methods from the Default Union Skinner.
/// </summary>
public class LargeUnionSkinner : DefaultUnionSkinner
{
    public LargeUnionSkinner()
    {
        this.size = "Large";
    }
}

/// <summary>
/// Medium Sized union skinner. Inherits methods from the Default Union Skinner
/// </summary>
public class MediumUnionSkinner : DefaultUnionSkinner
{
    public MediumUnionSkinner()
    {
        this.size = "Medium";
    }
}

/// <summary>
/// Small Sized union skinner. Inherits methods from the Default Union Skinner
/// </summary>
public class SmallUnionSkinner : DefaultUnionSkinner
{
    public SmallUnionSkinner()
    {
        this.size = "Small";
    }
}
