// Stand-in for Unity IAP's product types (UnityEngine.Purchasing): Product with its definition,
// store metadata, receipt and transaction ID, the product collection, and the enums the game uses.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = id; }

		public string id { get; }
	}

	/// <summary>The store's localized price data. The stand-in store has no prices: it answers 0 USD.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "$0.00";
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; } = "USD";
	}

	public class Product
	{
		internal Product(string id) { definition = new ProductDefinition(id); }

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		private readonly List<Product> products;

		internal ProductCollection(List<Product> products) { this.products = products; }

		public Product[] all { get { return products.ToArray(); } }

		public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; }
	}

	public enum PurchaseProcessingResult
	{
		Pending
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	/// <summary>The stand-in store never fails to initialise, so no reason is ever given.</summary>
	public enum InitializationFailureReason
	{
	}
}
