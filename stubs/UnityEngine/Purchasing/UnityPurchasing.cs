// Stand-in for Unity IAP's billing entry points (UnityPurchasing.Initialize, ConfigurationBuilder,
// StandardPurchasingModule, IStoreListener, IStoreController, IExtensionProvider). Initialising
// answers OnInitialized on the next engine frame with the configured products. Every purchase is
// answered unpaid (OnPurchaseFailed, PaymentDeclined) on the next frame, unless a test has called
// StandardPurchasingModule.AnswerNextPurchasePaid(receipt): the next purchase then goes to
// ProcessPurchase with that receipt. Nothing in the game or host calls that; an engine reset
// clears it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule
	{
		private static readonly Queue<string> paidReceipts = new Queue<string>();
		private static readonly List<Action> nextFrame = new List<Action>();
		private static int transactions;

		static StandardPurchasingModule()
		{
			Engine.Tick += () =>
			{
				Action[] due = nextFrame.ToArray();
				nextFrame.Clear();
				foreach (Action action in due) action();
			};
			Engine.Resetting += () =>
			{
				paidReceipts.Clear();
				nextFrame.Clear();
			};
		}

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

		/// <summary>Stand-in only, for tests: the next purchase is answered paid with this receipt.</summary>
		public static void AnswerNextPurchasePaid(string receipt) { paidReceipts.Enqueue(receipt); }

		internal static void OnNextFrame(Action action) { nextFrame.Add(action); }

		internal static bool TakePaidReceipt(out string receipt)
		{
			receipt = paidReceipts.Count > 0 ? paidReceipts.Dequeue() : null;
			return receipt != null;
		}

		internal static string NextTransactionId() { return "stand-in-transaction-" + ++transactions; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (products.Exists(p => p.definition.id == id)) return this;
			products.Add(new Product(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StoreController(listener, builder.products);
			StandardPurchasingModule.OnNextFrame(() => listener.OnInitialized(controller, controller));
		}
	}

	internal sealed class StoreController : IStoreController, IExtensionProvider
	{
		private readonly IStoreListener listener;

		public StoreController(IStoreListener listener, List<Product> products)
		{
			this.listener = listener;
			this.products = new ProductCollection(new List<Product>(products));
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product)
		{
			if (product == null)
			{
				Debug.LogError("Unity IAP: InitiatePurchase was given no product");
				return;
			}
			StandardPurchasingModule.OnNextFrame(() =>
			{
				string receipt;
				if (!StandardPurchasingModule.TakePaidReceipt(out receipt))
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = receipt;
				product.transactionID = StandardPurchasingModule.NextTransactionId();
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		/// <summary>Pending purchases are never delivered again here, so confirming has nothing to do.</summary>
		public void ConfirmPendingPurchase(Product product) { }
	}
}
