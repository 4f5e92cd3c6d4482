/*
 * Row for one star stat with upgrade and downgrade buttons; each click is raised again as an event
 * carrying the row itself, and listeners read GuildianStat from it. SetStatData must run before
 * SetNumUpgradesAndNextCost, because the glyph lookup uses GuildianStat. OnDestroy drops all
 * subscribers. The enable setters hide whole buttons rather than greying them out.
 */
using Inventory.Guildians;
using System;
using UnityEngine;
using UnityEngine.UI;
using Localization;
using Currency;

public class StarStatListElemView : MonoBehaviour
{
    const string CURRENCY_COUNT_SEPARATOR = "x";

    public event Action<StarStatListElemView> StarStatUpgraded;
    public event Action<StarStatListElemView> StarStatDowngraded;

    public GuildianStat GuildianStat;
    [SerializeField]
    private LocalizedTextBase statGlyphAndUpgradesLocalizedText;
    [SerializeField]
    private LocalizedTextBase statNameLocalizedText;
    [SerializeField]
    private Button downgradeButton;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private LocalizedTextBase nextCostLocalizedText;

    void Awake()
    {
        downgradeButton.onClick.AddListener(onDowngradeClicked);
        upgradeButton.onClick.AddListener(onUpgradeClicked);
    }

    void OnDestroy()
    {
        // Clearing the events drops the references from this row to its subscribers.
        StarStatUpgraded = null;
        StarStatDowngraded = null;
    }

    void onUpgradeClicked()
    {
        if (StarStatUpgraded != null)
        {
            StarStatUpgraded(this);
        }
    }

    void onDowngradeClicked()
    {
        if (StarStatDowngraded != null)
        {
            StarStatDowngraded(this);
        }
    }

    public void SetStatData(GuildianStat guildianStat, int numUpgrades, int numStarPointsSpent, int nextStarPointCost)
    {
        this.GuildianStat = guildianStat;
        statNameLocalizedText.SetToken(GuildianItemConstants.GUILDIAN_STAT_TO_LONG_NAME_TOKEN[guildianStat]);
        SetNumUpgradesAndNextCost(numUpgrades, numStarPointsSpent, nextStarPointCost);
    }

    public void SetNumUpgradesAndNextCost(int numUpgrades, int numStarPointsSpent, int nextStarPointsCost)
    {
        statGlyphAndUpgradesLocalizedText.UpdateReplacements(new string[]
            { GuildianItemConstants.GUILDIAN_STAT_TO_GLYPH[GuildianStat], numUpgrades.ToString() });
        // The first replacement is the currency glyph joined to the points already spent on this
        // stat; the second is the next cost.
        nextCostLocalizedText.UpdateReplacements(new string[]
            { CurrencyConstants.GetCurrencyDataByCode("SP").GetFormattedGlyph() + numStarPointsSpent, nextStarPointsCost.ToString() });
    }

    /// <summary>
    /// The button and the next-cost text are hidden together, so a stat that cannot be upgraded
    /// shows no cost.
    /// </summary>
    public void SetUpgradeEnabled(bool enabled)
    {
        upgradeButton.gameObject.SetActive(enabled);
        nextCostLocalizedText.gameObject.SetActive(enabled);
    }

    public void SetDowngradeEnabled(bool enabled)
    {
        downgradeButton.gameObject.SetActive(enabled);
    }
}
