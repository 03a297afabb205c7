/// <summary>
/// Supplies the shared LicenseChecker to the base license dialog, and asks for confirmation before
/// the exit button closes the application.
/// </summary>
public class InsertLicenseDialog : InsertLicenseDialogBase
{
	protected override ILicenseChecker LicenseChecker => LicenseCheck.LicenseChecker;

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnExitButtonClick()
	{
		if (IsInteractive)
		{
			// The subscriptions run in order after the confirm animation: first the base exit
			// handling, then the application exit.
			ConfirmationDialog confirmationDialog = ConfirmationDialog.Create(string.Format(Language.Get("main-menu-really-exit"), Language.Get("app-name")));
			confirmationDialog.OnEndAnimationAfterConfirm += base.OnExitButtonClick;
			confirmationDialog.OnEndAnimationAfterConfirm += UnityUtils.ExitApplication;
		}
	}
}
