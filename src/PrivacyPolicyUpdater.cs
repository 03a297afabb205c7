/*
 * Shows the privacy policy dialog during compatibility updates when the last run predates a listed
 * policy update, then waits frame by frame until the dialog finishes closing after confirmation.
 */
using System.Collections;
using UnityEngine;

public class PrivacyPolicyUpdater : CompatibilityUpdater
{
    [SerializeField] private int[] versionsWithPrivacyPolicyUpdates;

    public override IEnumerator ExecuteUpdate(int lastRunVersion)
    {
        if (HasPrivacyPolicyUpdate(lastRunVersion))
        {
            var canContinue = false;

            var dialog = PrivacyPolicyDialog.Create();
            dialog.ClickBlocker.gameObject.SetActive(false);

            dialog.OnEndAnimationAfterConfirm += () => { canContinue = true; };

            while (!canContinue)
                yield return null;
        }
    }

    private bool HasPrivacyPolicyUpdate(int lastRunVersion)
    {
        // this is the first run
        if (lastRunVersion <= 0)
            return true;

        foreach (var version in versionsWithPrivacyPolicyUpdates)
        {
            // A listed version counts when it is newer than the last run and not above 21901, the
            // number AppStartup records. A last run of 20000 with 21000 listed shows the dialog;
            // with 22000 listed it does not.
            if (lastRunVersion < version && version <= 21901)
                return true;
        }

        return false;
    }
}
