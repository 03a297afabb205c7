/*
 * Prepares the app at startup by overriding the hooks of AppStartupBase. It reads the last-run
 * version number from Internal/version.txt and copies saved data from older application-support
 * folders, then sets runtime settings and loads or creates the user profile. It also opens the
 * language and unlock dialogs with their continuation callbacks and finally loads the main menu.
 * The number from LoadLastRunAppVersion is what RunPrioritizedCompatibilityUpdates compares
 * against, and UpdateLastRunAppVersion stores the current one.
 */
using System;
using DG.Tweening;
using UnifiedIO;
using UnityEngine;

public class AppStartup : AppStartupBase
{
    protected override void InitializePrioritizedSystems()
    {
    }

    /// <summary>
    /// Returns 0 when no version file exists. That is below every threshold in
    /// RunPrioritizedCompatibilityUpdates, so a run without the file attempts every migration.
    /// </summary>
    protected override int LoadLastRunAppVersion()
    {
        if (File.Exists("Internal/version.txt"))
            return int.Parse(File.ReadText("Internal/version.txt"));

        return 0;
    }

    protected override void UpdateLastRunAppVersion()
    {
        // Creates the folder before writing; 21901 is the number the next run reads back as its
        // last-run version.
        Directory.Create("Internal");
        File.WriteText("Internal/version.txt", 21901.ToString());
    }

    protected override void RunPrioritizedCompatibilityUpdates(int lastRunVersion)
    {
        // the app publisher name changed,
        // we need to move the saved app data directory

        if (lastRunVersion < 20901)
        {
            // old app bundle id

            var sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/unity.Brarolor Labs.Rhythmic Village";
            
            // Only one of these two locations is copied: the second is looked at only when the
            // first does not exist.
            if (System.IO.Directory.Exists(sourcePath))
                copyDirectory(sourcePath, Application.persistentDataPath);
            else
            {
                // older app bundle id
                sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/Brarolor Labs/Rhythmic Village";
              
                if (System.IO.Directory.Exists(sourcePath))
                    copyDirectory(sourcePath, Application.persistentDataPath);
            }
        }

        // This block is independent of the one above, so a version below 20901 can copy from two
        // folders. copyDirectory never overwrites, so files from the folder copied first are kept.
        if (lastRunVersion < 21812)
        {
            // old app bundle id

            var sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/unity.Brightbeat.Rhythmic Village";

            if (System.IO.Directory.Exists(sourcePath))
                copyDirectory(sourcePath, Application.persistentDataPath);
        }
    }

    // copies data from sourcePath to destinationPath (only non-existing directories and files)
    private static void copyDirectory(string sourcePath, string destinationPath)
    {
        // Copies this level's files first, skipping any name already present in the destination.
        foreach (var file in System.IO.Directory.GetFiles(sourcePath))
        {
            var filename = System.IO.Path.GetFileName(file);
            var newFilePath = System.IO.Path.Combine(destinationPath, filename);

            if (!System.IO.File.Exists(newFilePath))
                System.IO.File.Copy(file, newFilePath);
        }

        foreach (var directory in System.IO.Directory.GetDirectories(sourcePath))
        {
            var directoryName = System.IO.Path.GetFileName(directory);
            var newDirectoryPath = System.IO.Path.Combine(destinationPath, directoryName);

            // A subdirectory that already exists in the destination is skipped as a whole: its
            // contents are not merged, and recursion only descends into folders created here.
            if (!System.IO.Directory.Exists(newDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(newDirectoryPath);
                copyDirectory(directory, newDirectoryPath);
            }
        }
    }

    protected override void InitializeOtherSystems()
    {
    }

    protected override void SetupRuntimeSettings()
    {
        DOTween.Init();
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Overlord.ComesFromOpening = true;
    }

    protected override bool LoadLastUser()
    {
        if (UserProfile.LoadLastUser())
            return true;

        // A first run has no last user: the default profile is made and loaded.
        UserProfile.Initialize();
        return false;
    }

    protected override void CallLanguageChooser(Action onLanguageChosen)
    {
        LanguageChooserDialog dialog = LanguageChooserDialog.Create();
        dialog.ClickBlocker.gameObject.SetActive(false);
        // The dialog calls back once its closing animation after confirmation ends, which is when
        // startup continues.
        dialog.OnEndAnimationAfterConfirm += onLanguageChosen;
    }

    protected override void DisplayUnlockDialog(Action onContinue)
    {
        // Closing and skipping both continue startup through the same callback.
        UnlockFullVersionDialogBase dialog = UnlockFullVersionDialogBase.Create(onClose: onContinue, onSkip: onContinue, withSkip: true, noDispose: true);
        dialog.ClickBlocker.gameObject.SetActive(false);
    }

    protected override void RunApp()
    {
        SceneLoader.LoadScene(SceneId.MainMenu);
    }
}
