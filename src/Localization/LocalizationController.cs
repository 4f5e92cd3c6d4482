/*
 * Loads one language's translation table from a JSON TextAsset in Unity Resources into a
 * token-to-text dictionary and answers lookups from it. The constructor checks that the folder
 * path ends in '/', then calls SetLanguage. SetLanguage builds the asset path from the folder plus
 * the lower-cased enum name, parses the JSON through JsonUtility into TranslationCollection and
 * TokenAndTranslation records, refills the dictionary and raises TranslationsUpdated. Lookups
 * always reflect the most recently loaded language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
	public class LocalizationController
	{
		private Dictionary<string, string> tokenToTranlsation = new Dictionary<string, string>();
		private string jsonTranslationsPath;

		public event Action TranslationsUpdated;

		public LocalizaionLanguage LocalizationLanguage { get; private set; }

		public LocalizationController(string jsonTranslationsPath, LocalizaionLanguage localizationLanguage = LocalizaionLanguage.EN)
		{
			this.jsonTranslationsPath = jsonTranslationsPath;

			// Only the last character is checked, and an empty path fails on this index. The slash
			// is needed because SetLanguage appends the file name directly: "Lang/" plus FR gives
			// "Lang/fr".
			if (jsonTranslationsPath[jsonTranslationsPath.Length-1] != '/')
			{
				throw new Exception("jsonTranslationsPath must have trailing slash '/'");
			}

			SetLanguage(localizationLanguage);
		}

		public void SetLanguage(LocalizaionLanguage localizationLanguage)
		{
			LocalizationLanguage = localizationLanguage;

			var JSONLocationPath = jsonTranslationsPath + localizationLanguage.ToString().ToLower();

			var textAsset = Resources.Load<TextAsset>(JSONLocationPath);
			if (textAsset == null)
			{
				throw new Exception("Couldn't load translations TextAsset at path: " + JSONLocationPath);
			}
			var json = textAsset.text;

			if (string.IsNullOrEmpty(json))
			{
				throw new Exception("Invalid JSON file at path: " + JSONLocationPath);
			}

			TranslationCollection collection = JsonUtility.FromJson<TranslationCollection>(json);

			// The clear happens only after the asset has loaded, so a missing or empty asset
			// throws above and the previous entries stay in place.
			tokenToTranlsation.Clear();

			foreach (var tokenAndTranslation in collection.TokenAndTranslations)
			{
				if (tokenAndTranslation.token == null || tokenAndTranslation.translation == null)
				{
					Debug.LogWarning("Ivalid JSON (missing token or translation properties.)");
					continue;
				}

				// The first occurrence of a token wins, and later duplicates are logged and
				// skipped.
				if (tokenToTranlsation.ContainsKey(tokenAndTranslation.token))
				{
					Debug.LogWarning("Found duplicate Token: " + tokenAndTranslation.token + " for language: " + localizationLanguage.ToString() + "  IGNORING");
					continue;
				}

				// A literal backslash followed by n in the parsed text becomes a real line break.
				tokenToTranlsation.Add(tokenAndTranslation.token, tokenAndTranslation.translation.Replace(@"\n","\n"));
			}

			if (TranslationsUpdated != null)
			{
				TranslationsUpdated();
			}
		}

		public string GetTranslationForToken(string token)
		{
			if (!tokenToTranlsation.ContainsKey(token))
			{
				// Unknown tokens return a visible placeholder, not null or empty.
				return "...MISSING...";
			}
			else
			{
				return tokenToTranlsation[token];
			}
		}
	}

	[Serializable]
	public class TranslationCollection
	{
		/// <summary>
		/// JsonUtility matches this private serialized field's name to the JSON key. The property
		/// only exposes it.
		/// </summary>
		[SerializeField] private TokenAndTranslation[] tokensAndTranslations;
		public TokenAndTranslation[] TokenAndTranslations{
			get{return tokensAndTranslations;}
		}
	}

	[Serializable]
	public class TokenAndTranslation
	{
		public string token;
		public string translation;
	}

	public enum LocalizaionLanguage{EN,FR,SV}
}
