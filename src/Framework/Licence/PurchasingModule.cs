using System;

/// <summary>
/// The store purchase of the full version. This build sells through the web page and holds no
/// store: the module is never initialized, so nothing is bought through it.
/// </summary>
public class PurchasingModule
{
	public event Action<string> OnPurchaseSuccess;
	public event Action OnPurchasesRestored;

	public bool IsInitialized()
	{
		return false;
	}

	public void InitiatePurchase(string productId)
	{
		DisplayBillingUnavailableMessage();
	}

	public void DisplayBillingUnavailableMessage()
	{
		InformationDialog.Create(Language.Get("billing-unavailable"));
	}
}
