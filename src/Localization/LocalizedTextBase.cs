/*
 * Base for components that show a localized string. It resolves Token through the
 * LocalizationController registered in AppContext.Container and hands the text to the subclass's
 * updateTextComponent. It remembers the last format arguments, either an array or a single string,
 * so that when TranslationsUpdated fires, the same token and arguments are formatted again in the
 * new language. Awake subscribes to the event and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;
using DIFramework;

namespace Localization
{
	public abstract class LocalizedTextBase : MonoBehaviour
	{
		public string Token;
		private string[] replacements;
		private string singleReplacement;
		/// <summary>
		/// Set once text has been written, so Awake skips its initial rebuild when a Set method
		/// already ran before Awake.
		/// </summary>
		private bool tokenApplied;

		private LocalizationController _localizationController;
		private LocalizationController localizationController{
			get{
				// Resolved lazily, so Set methods called before Awake still find the controller.
				if(_localizationController == null){
					_localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController> ();
				}
				return _localizationController;
			}
		}

		protected abstract void updateTextComponent(string translation);

		private void Awake()
		{
			localizationController.TranslationsUpdated += rebuildTokenAndReplacements;

			if (!tokenApplied)
			{
				rebuildTokenAndReplacements();
			}
		}

		private void OnDestroy()
		{
			localizationController.TranslationsUpdated -= rebuildTokenAndReplacements;
		}

		private void rebuildTokenAndReplacements()
		{
			// The array takes precedence over the single string. Each successful set clears the
			// one it doesn't use, so at most one is non-null.
			if (replacements != null)
			{
				SetTokenWithReplacements(Token, replacements);
			
			} else if (singleReplacement != null)
			{
				SetTokenWithSingleReplacement(Token, singleReplacement);
			}
			else
			{
				SetToken(Token);
			}
		}

		public void SetToken(string token)
		{
			Token = token;

			var translation = localizationController.GetTranslationForToken(Token);
			// Returning early keeps the previous text and the stored replacements unchanged.
			if (string.IsNullOrEmpty(translation))
				return;
			
			replacements = null;
			singleReplacement = null;
			tokenApplied = true;
			updateTextComponent(translation);
		}

		public void SetTokenWithReplacements(string token ,string[] replacements)
		{
			Token = token;
			UpdateReplacements(replacements);
		}

		public void UpdateReplacements(string[] replacements)
		{
			var translation = localizationController.GetTranslationForToken(Token);
			if (string.IsNullOrEmpty(translation))
				return;

			this.replacements = replacements;
			singleReplacement = null;
			// The translation supplies {0}, {1} placeholders: "Level {0} of {1}" with ["2","5"]
			// gives "Level 2 of 5".
			translation = String.Format(translation, replacements);
			tokenApplied = true;
			updateTextComponent(translation);
		}

		public void SetTokenWithSingleReplacement(string token ,string singleReplacement)
		{
			Token = token;
			UpdateSingleReplacement(singleReplacement);
		}

		public void UpdateSingleReplacement(string singleReplacement)
		{
			var translation = localizationController.GetTranslationForToken(Token);
			if (string.IsNullOrEmpty(translation))
				return;
			
			this.singleReplacement = singleReplacement;
			replacements = null;
			translation = String.Format(translation, this.singleReplacement);
			tokenApplied = true;
			updateTextComponent(translation);
		}

	}
}
