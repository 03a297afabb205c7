using System;
using UnityEngine.Purchasing;

/// <summary>
/// The store purchase of the full version, through the platform's billing service. A paid
/// purchase is reported to the module's listeners and on the event bus.
/// </summary>
public class PurchasingModule
{
	public event Action<string> OnPurchaseSuccess;
	public event Action OnPurchasesRestored;

	public bool IsInitialized()
	{
		return BillingService.IsAvailable;
	}

	public void InitiatePurchase(string productId)
	{
		if (!BillingService.Purchase(productId))
		{
			InformationDialog.Create(Language.Get("purchase-not-completed"));
			return;
		}

		OnPurchaseSuccess?.Invoke(productId);
		Events.Raise(new ClassplashIAP.OnPurchaseComplete { ProductId = productId });
	}

	public void DisplayBillingUnavailableMessage()
	{
		InformationDialog.Create(Language.Get("billing-unavailable"));
	}
}
