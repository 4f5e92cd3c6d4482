// Stand-in for the Flare analytics SDK (Lanralio): FlareSdkBuilder and the SDK object behind the
// game's IFlareSdk interface. The interface is declared in the game's own code (src/Lanralio),
// which this assembly cannot reference, so Build() hands back a runtime proxy that implements it
// (typed dynamic, so the game's `IFlareSdk sdk = builder.Build()` converts). The proxy is a
// FlareSdk: every interface call runs the FlareSdk method of the same name, which keeps what it
// is told (user ids, events, levels, tutorial steps, purchases, receipts) for tests to read via
// `(FlareSdk)(object)sdk`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lanralio.Adapters;

namespace Lanralio
{
	public class FlareSdkBuilder
	{
		public dynamic Build()
		{
			Type contract = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType("Lanralio.IFlareSdk", false))
				.First(t => t != null);
			return DispatchProxy.Create(contract, typeof(FlareSdk));
		}
	}

	public class FlareSdk : DispatchProxy
	{
		private readonly FlareSDKAdapterContainer adapterContainer = new FlareSDKAdapterContainer();

		public bool DebugLogging { get; private set; }
		public string PlatformUserId { get; private set; }
		public string GameUserId { get; private set; }
		public int PlayerLevel { get; private set; }
		public bool TutorialCompleted { get; private set; }
		public List<(string Name, Dictionary<string, object> Payload)> Events { get; } = new List<(string, Dictionary<string, object>)>();
		public List<string> TutorialSteps { get; } = new List<string>();
		public List<(double Price, string Currency, string ItemId, int Quantity)> Purchases { get; } = new List<(double, string, string, int)>();
		public List<(string ProductId, string Currency, string Receipt, string Signature)> Receipts { get; } = new List<(string, string, string, string)>();

		public void SetDebugLogging(bool debugLoggingEnabled) { DebugLogging = debugLoggingEnabled; }
		public void SetPlatformUser(string platformUserId, string password) { PlatformUserId = platformUserId; }
		public void SetGameUserId(string gameUserId) { GameUserId = gameUserId; }
		public void TrackEvent(string eventName, Dictionary<string, object> payload) { Events.Add((eventName, payload)); }
		public void TrackPlayerLevel(int playerLevel) { PlayerLevel = playerLevel; }
		public void TrackTutorialStep(string stepName) { TutorialSteps.Add(stepName); }
		public void TrackTutorialCompleted() { TutorialCompleted = true; }
		public void TrackPurchase(double price, string currency, string itemId, int quantity) { Purchases.Add((price, currency, itemId, quantity)); }
		public void ValidateReceipt(string productId, string isoCurrencyCode, string receipt, string signature) { Receipts.Add((productId, isoCurrencyCode, receipt, signature)); }
		public Dictionary<string, string> GetTrackingUserAttributes() { return new Dictionary<string, string>(); }
		public bool HasNewTrackingUserAttributes() { return false; }
		public string SdkVersion() { return "stand-in"; }

		/// <summary>Creates the adapter and hands it the SDK's adapter container (its Initialize method).</summary>
		public TAdapter InitializeAdapter<TAdapter>() where TAdapter : FlareSDKAdapter<TAdapter>
		{
			TAdapter adapter = Activator.CreateInstance<TAdapter>();
			MethodInfo initialize = typeof(TAdapter).GetMethod("Initialize", new[] { typeof(FlareSDKAdapterContainer) });
			if (initialize != null) initialize.Invoke(adapter, new object[] { adapterContainer });
			return adapter;
		}

		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			MethodInfo own = typeof(FlareSdk).GetMethods()
				.First(m => m.Name == targetMethod.Name && m.GetParameters().Length == targetMethod.GetParameters().Length);
			if (own.IsGenericMethodDefinition) own = own.MakeGenericMethod(targetMethod.GetGenericArguments());
			try
			{
				return own.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
