/*
 * Describes one currency: its code, display name, two flags and a sprite glyph.
 */
namespace Currency
{
	public class CurrencyData
	{
		public string CurrencyCode;
		public string CurrencyName;
		public bool IsIntegerBased;
		public bool IsIncomeCurrency;

		private string glyphTag;

		public CurrencyData(string currencyCode, string currencyName, string glyphTag, bool isIntegerBased, bool isIncomeCurrency)
		{
			CurrencyCode = currencyCode;
			CurrencyName = currencyName;
			this.glyphTag = glyphTag;
			IsIntegerBased = isIntegerBased;
			IsIncomeCurrency = isIncomeCurrency;
		}

		public string GetFormattedGlyph()
		{
			// Builds a TextMeshPro sprite tag, for example <sprite name=GoldCurrency> for gold.
			return "<sprite name=" + glyphTag + ">";
		}
	}
}
