/// <summary>
/// The store's events on the event bus.
/// </summary>
public static class ClassplashIAP
{
	public class OnPurchaseComplete
	{
		public string ProductId;
	}

	public class OnPurchasesRestored
	{
	}
}
