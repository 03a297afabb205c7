/*
 * Serializable helper embedded in the options menu that shows the full-game and license state and
 * starts the unlock or license-refresh flows. UpdateData chooses whether the unlock button or the
 * change-license button is visible and places the license text right after it. A refresh contacts
 * the license server through a coroutine on the MonoBehaviour passed to Setup, so Setup must run
 * before OnBeginRefreshingLicense. The response handler then starts a 10-second cooldown on the
 * refresh button.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static LicenseCheck;

[Serializable]
public class OptionsFullGameInfo
{
    [SerializeField]
    Transform licenseInformationParent;
    [SerializeField]
    Button licenseUpdateButton;
    [SerializeField]
    TextMeshProUGUI licenseInformation;
    [SerializeField]
    Button unlockFullGameButton;
    [SerializeField]
    Button changeLicenseButton;

    MonoBehaviour behaviour;
    Dialog pleaseWaitDialog;
    Coroutine routine_TimeoutRefreshLicenseButton;
    const float LicenseUpdateButtonTimeoutDuration = 10f;

    public void Setup(MonoBehaviour behaviour)
    {
        this.behaviour = behaviour;
    }

    public void UpdateData()
    {
        bool hasFullVersion = Userdata.HasFeature(AppFeatures.FullGame);
        unlockFullGameButton.gameObject.SetActive(!hasFullVersion);
        changeLicenseButton.gameObject.SetActive(hasFullVersion);

        UpdateLicenseInfoAndRefreshButton(hasFullVersion);
    }

    private void UpdateLicenseInfoAndRefreshButton(bool hasFullVersion)
    {
        bool hasLicenseData = Userdata.HasLicenseData();
        licenseInformationParent.gameObject.SetActive(hasLicenseData);
        if (!hasLicenseData) return;

        // Moving the block to the end first keeps it from sitting ahead of the button when the
        // button's index is read. Example with siblings [info, button, x]: after SetAsLastSibling
        // they are [button, x, info], the button is at index 0, and SetSiblingIndex(1) gives
        // [button, info, x].
        licenseInformationParent.transform.SetAsLastSibling();
        if (hasFullVersion)
        {
            licenseInformationParent.transform.SetSiblingIndex(changeLicenseButton.transform.GetSiblingIndex() + 1); // II
        }
        else
        {
            licenseInformationParent.transform.SetSiblingIndex(unlockFullGameButton.transform.GetSiblingIndex() + 1); //I
        }

        var stringBuilder = new System.Text.StringBuilder();
        // Without an expiration date, a localized label replaces the yyyy-MM-dd date. The label
        // goes on its own line inside the formatted text.
        string expirationLabel = Userdata.HasLicenseExpirationDate() ? Userdata.License.ExpirationDate.Value.ToString("yyyy-MM-dd") : Language.Get("no-expiration-date");
        stringBuilder.AppendLine(string.Format(Language.Get("license-expiration-date"), $"\n{expirationLabel}"));

        licenseInformation.text = stringBuilder.ToString();
    }

    public void OnBeginUnlock()
    {
        UnlockFullVersionDialogBase.Create
        (
            onUnlockDone: () => UpdateData(),
            showKeyCheckerMenu: true,
            showUnlockByDonationMenu: true,
            showUnlockByDonationMenuButton: true
        );
    }

    public void OnBeginRefreshingLicense()
    {
        if (!Userdata.HasLicenseData()) return;

        pleaseWaitDialog = InformationDialog_WithoutInteraction.Create(Language.Get("key-checker/connecting"));

        behaviour.StartCoroutine(LicenseCheck.LicenseChecker.CheckLicenseWithServer(Userdata.License.ID, Userdata.License.Key, OnLicenseCheckResponse));        
    }

    private void OnLicenseCheckResponse(LicenseCheckMessage message, LicenseCheckResponse response)
    {
        // The wait dialog opened by OnBeginRefreshingLicense is closed first, on both success and
        // error.
        pleaseWaitDialog.Close(false);

        if (!message.IsError)
        {
            UpdateData();
            InformationDialog.Create(Language.Get("license-updated"));
        }
        else
        {
            InformationDialog.Create(message.Message);
        }


        // The cooldown runs after every response, success or error. Any earlier cooldown is
        // stopped first so that only one fill animation drives the button.
        behaviour.StopAndNullCoroutine(ref routine_TimeoutRefreshLicenseButton);
        routine_TimeoutRefreshLicenseButton = behaviour.StartCoroutine(TimeoutRefreshLicenseButton());
    }

    private IEnumerator TimeoutRefreshLicenseButton()
    {
        // The button stays disabled while its image fills linearly from 0 to 1 over 10 seconds,
        // then becomes clickable again.
        licenseUpdateButton.interactable = false;
        licenseUpdateButton.image.fillAmount = 0f;
        yield return licenseUpdateButton.image.DOFillAmount(1f, LicenseUpdateButtonTimeoutDuration).SetEase(Ease.Linear).WaitForCompletion();
        licenseUpdateButton.interactable = true;
    }
}
