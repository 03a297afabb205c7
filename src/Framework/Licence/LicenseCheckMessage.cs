/// <summary>
/// What the player is told about a licence check: the server's message, or why it failed.
/// </summary>
public class LicenseCheckMessage
{
	public bool IsError;
	public string Message;
}
