using Inventory;
using Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Hud
{
/// <summary>
/// Clicking the button clears the glow, and any star-point update turns it on again.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class StarPointsButtonView : MonoBehaviour {

	[SerializeField] ParticleSystem newStarsGlowParticles;

	InventoryModel playerInventoryModel;

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(onButtonClicked);
		// Expects PlayerModel to be registered before this Awake runs. The handler is
		// removed in OnDestroy, so the inventory does not keep a reference to this component.
		playerInventoryModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		playerInventoryModel.TotalStarPointsCurrencyUpdated += onTotalStarPointsCurrencyUpdated;
		newStarsGlowParticles.gameObject.SetActive(false);
	}

	/// <summary>
	/// The new amount is ignored; any update at all, even a decrease, lights the glow.
	/// </summary>
	void onTotalStarPointsCurrencyUpdated(int newStarPointsCurrencyAmount)
	{
		newStarsGlowParticles.gameObject.SetActive(true);
	}

	void onButtonClicked()
	{
		newStarsGlowParticles.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (playerInventoryModel != null)
			playerInventoryModel.TotalStarPointsCurrencyUpdated -= onTotalStarPointsCurrencyUpdated;
	}
}
}
