// Stand-ins for I2 Localization's LocalizationManager, Odin Inspector's ButtonAttribute and TextureScaler.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string LanguageKey = "I2 Language";

        public static string CurrentLanguage
        {
            get
            {
                var languages = GetAllLanguages();
                var saved = PlayerPrefs.GetString(LanguageKey);
                return languages.Contains(saved) ? saved : languages[0];
            }
            set => PlayerPrefs.SetString(LanguageKey, value);
        }

        /// <summary>
        /// The skipDisabled argument is ignored. The list is read from I2Languages.json under the
        /// resources folder instead of the project's language sources.
        /// </summary>
        public static List<string> GetAllLanguages(bool skipDisabled = true) =>
            JObject.Parse(File.ReadAllText(Path.Combine(Engine.ResourcesFolder, "I2Languages.json")))["Languages"].ToObject<List<string>>();
    }
}

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name) { }
    }
}

public static class TextureScaler
{
    public static void scale(Texture2D texture, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        texture.width = width;
        texture.height = height;
    }
}
