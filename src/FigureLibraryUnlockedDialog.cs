/*
 * Factory that loads the figure library unlock dialog from its resource path and casts it.
 */
using System;

public class FigureLibraryUnlockedDialog : FeatureUnlockedDialog
{
    public static FigureLibraryUnlockedDialog Create(Action onConfirm = null)
    {
        return Create("Dialogs/Figure Library Unlocked Dialog", onConfirm) as FigureLibraryUnlockedDialog;
    }
}
