/*
 * Cycles the localization language through the list of all available languages and shows the
 * current language name in a text field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

namespace com.ultimate.pelmerex.tv
{
	public class ToggleLanguageParam : MonoBehaviour
	{
		public Text CurrentLanguageText;
		
		private List<string> _languages;

		void Awake()
		{
			_languages = LocalizationManager.GetAllLanguages (true);
			CurrentLanguageText.text = LocalizationManager.CurrentLanguage;
		}

		public void ApplyNextLanguage()
		{
			// Wraps to the first language after the last; an unknown current language gives index
			// -1 + 1 = 0, and an empty list makes the modulo throw DivideByZeroException.
			int nextLanguageIndex = (_languages.IndexOf(LocalizationManager.CurrentLanguage) + 1) % _languages.Count;
			LocalizationManager.CurrentLanguage = _languages [nextLanguageIndex];
			CurrentLanguageText.text = LocalizationManager.CurrentLanguage;
		}
	}
}
