using System;
using System.Collections;

/// <summary>
/// What the licence dialog checks a licence with.
/// </summary>
public interface ILicenseChecker
{
	/// <summary>
	/// A coroutine that asks the licence server about the licence and, when it is valid, keeps it;
	/// onDone gets the message for the player and the server's answer (null on an error).
	/// </summary>
	IEnumerator CheckLicenseWithServer(string id, string key, Action<LicenseCheckMessage, LicenseCheckResponse> onDone);
}
