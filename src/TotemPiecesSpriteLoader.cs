/*
 * Loads sprites by name from the Resources folder "Totem Pieces". CachedLoader caches each result,
 * including null.
 */
using UnityEngine;

public class TotemPiecesSpriteLoader : CachedLoader<string, Sprite>
{
    protected override Sprite load(string indexer)
    {
        return Resources.Load<Sprite>("Totem Pieces/" + indexer);
    }
}
