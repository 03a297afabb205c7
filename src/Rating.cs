/*
 * Decides when to ask the player for a rating and records the answers as files through UnifiedIO.
 * A global Internal/has_rated file, whatever it contains, stops both the prompt and the counter;
 * each user has an ask_later file that holds an integer count.
 */
using UnityEngine;

public static class Rating
{
    public const int MaxRateCounter = 6;

    public static bool IsTimeForRating()
    {
        
        // True only if no global answer exists, the active profile's Level is above 4 and its
        // counter is at least 6, e.g. Level 5 with a counter of 6.
        return !UnifiedIO.File.Exists("Internal/has_rated")
            && UserProfile.Active.Level > 4
            && getRateCounter() >= MaxRateCounter;
    }

    public static void IncrementRateCounter()
    {
        if (UnifiedIO.File.Exists("Internal/has_rated"))
        {
            return;
        }

        // Reads the count and writes it back plus one; a missing file counts as 0, so the first
        // call writes 1.
        saveRateCounter(getRateCounter() + 1);
    }

    public static void ResetRateCounter()
    {
        saveRateCounter(0);
    }

    public static void WriteToGlobalRateFile(string text)
    {
        UnifiedIO.File.WriteText("Internal/has_rated", text);
    }

    public static void WriteToUserRateFile(string text)
    {
        // Writes the same ask_later file that holds the counter, so any text written here is later
        // parsed by getRateCounter.
        UnifiedIO.File.WriteText($"Users/{UserProfile.Active.Name}/ask_later", text);
    }

    public static void OpenStorePageToRate()
    {
        Application.OpenURL(GetStorePageURL());
    }

    private static string GetStorePageURL()
    {
        return null;
    }

    private static void saveRateCounter(int counter)
    {
        UnifiedIO.File.WriteText($"Users/{UserProfile.Active.Name}/ask_later", counter.ToString());
    }

    private static int getRateCounter()
    {
        var path = $"Users/{UserProfile.Active.Name}/ask_later";

        if (UnifiedIO.File.Exists(path))
        {
            // A file whose content is not an integer makes int.Parse throw.
            return int.Parse(UnifiedIO.File.ReadText(path));
        }

        return 0;
    }

    public static void OpenEmailForFeedback()
    {
        Application.OpenURL("mailto:support@feedback.example");
    }
}
