/// <summary>
/// What the licence dialog checks a licence with.
/// </summary>
public interface ILicenseChecker
{
}
