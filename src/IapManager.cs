using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

///////////////////////////////////////////
//ストア課金 (Unity IAP) の窓口
///////////////////////////////////////////
public class IapManager : MonoSingleton<IapManager>, IStoreListener
{
	public delegate void OnInitFinish();
	// isCancel: the store did not take the payment; status: the server's receipt check (0 = ok)
	public delegate void OnPurchaseFinish(bool isCancel, int status);

	private IStoreController controller;
	private OnInitFinish onInitFinish;
	private OnPurchaseFinish onPurchaseFinish;

	/// <summary>
	/// Registers the product ids the server lists with the store; onFinish runs once the store
	/// answers, whether it is ready or not.
	/// </summary>
	public void Init(object[] products, OnInitFinish onFinish)
	{
		this.onInitFinish = onFinish;

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		if (products != null)
		{
			foreach (object o in products)
			{
				builder.AddProduct(o.ToString(), ProductType.Consumable);
			}
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public Product[] GetAllProducts()
	{
		if (controller == null)
		{
			return new Product[0];
		}
		return controller.products.all;
	}

	public void InitiatePurchase(Product product, OnPurchaseFinish onFinish)
	{
		this.onPurchaseFinish = onFinish;
		controller.InitiatePurchase(product);
	}

	private void FinishInit()
	{
		var callback = this.onInitFinish;
		this.onInitFinish = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void FinishPurchase(bool isCancel, int status)
	{
		var callback = this.onPurchaseFinish;
		this.onPurchaseFinish = null;
		if (callback != null)
		{
			callback(isCancel, status);
		}
	}

	#region IStoreListener
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		FinishInit();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogWarning("IAP initialize failed: " + error);
		FinishInit();
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// The receipt is checked by the server; the purchase stays pending until it answers.
		Product product = e.purchasedProduct;
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/stone/buy/";
		service.request.param.Add("product_id", product.definition.storeSpecificId);
		service.request.param.Add("receipt", product.receipt);
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase s) =>
		{
			int status = 0;
			object val;
			if (s.responseObject.param.TryGetValue("status", out val))
			{
				status = int.Parse(val.ToString());
			}
			controller.ConfirmPendingPurchase(product);
			FinishPurchase(false, status);
		};
		ProtocolManager.Request(service);

		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.LogWarning("IAP purchase failed: " + p);
		FinishPurchase(true, 0);
	}
	#endregion
}
