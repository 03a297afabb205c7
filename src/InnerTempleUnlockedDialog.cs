/// <summary>
/// Unlock dialog for the inner temple, loaded by its resource path and using the shared totem
/// animation.
/// </summary>
public class InnerTempleUnlockedDialog : FeatureUnlockedDialog
{
    public static InnerTempleUnlockedDialog Create(System.Action onConfirm = null)
    {
        return Create("Dialogs/Inner Temple Unlocked Dialog", onConfirm) as InnerTempleUnlockedDialog;
    }
}
