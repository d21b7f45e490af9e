/*
 * Resolves text keys to strings in the current language and stores the chosen language in global
 * data. The Language getter checks the stored value against Languages and then resets it to the
 * first entry. RawLanguage maps the name to the code used for table lookups. GetText searches the
 * tables in order and returns the first non-empty match. Setting a new language broadcasts an
 * update message and saves the global data.
 */
using System;
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

public class Localization : Singleton<Localization>,ISystemModule
{
    public readonly string[] Languages = new[]
    {
        "English"
    };

    /// <summary>
    /// Order matters, since GetText stops at the first table that returns a non-empty string.
    /// </summary>
    public readonly string[] Tables = new[] {"Localization","CustomTaskConditionText"};

    /// <summary>
    /// RawLanguage indexes this map directly, so a language name with no entry here would throw
    /// KeyNotFoundException.
    /// </summary>
    public readonly Dictionary<string, string> Map = new Dictionary<string, string>
    {
        {"English", "en"}
    };

    public string Language
    {
        get
        {
            if (!Languages.Contains(str => str == MonoSingleton<GlobalDataManager>.Instance.GlobalData.language))
            {
                MonoSingleton<GlobalDataManager>.Instance.GlobalData.language = Languages[0];
            }
            // This runs in every case, so the getter returns Languages[0], "English", whatever
            // value was stored.
            MonoSingleton<GlobalDataManager>.Instance.GlobalData.language = Languages[0];
            return MonoSingleton<GlobalDataManager>.Instance.GlobalData.language;
        }
        set
        {
            // Assigning the current value does nothing: no message is sent and nothing is saved.
            if (MonoSingleton<GlobalDataManager>.Instance.GlobalData.language != value)
            {
                MonoSingleton<GlobalDataManager>.Instance.GlobalData.language = value;
                Singleton<MessageManager>.Instance.Get<LocalizationMsg>(true).DispatchMessage(LocalizationMsg.Update, this, null, true);
                MonoSingleton<GlobalDataManager>.Instance.SaveData();
            }
        }
    }
    
    public string RawLanguage => Map[Language];

    /// <summary>
    /// A key missing from every table yields an empty string, which callers such as
    /// GetLocalizedDialogTitle treat as not found.
    /// </summary>
    public string GetText(string text)
    {
        var result = "";
        foreach (var l in Tables)
        {
            result = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString(l, text, RawLanguage);
            if (!String.IsNullOrEmpty(result))
            {
                // Turns the two-character sequence backslash-n from table text into a real line
                // break.
                result = result.Replace("\\n", "\n");
                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// If a placeholder index goes past the end of par, string.Format throws FormatException.
    /// </summary>
    public string Format(string key,params string[] par)
    {
        return string.Format(GetText(key), par);
    }

    public void Initialize()
    {
    }

    public void Dispose()
    {
    }

    public void FixedUpdate(float deltaTime)
    {
    }

    public void Update(float deltaTime)
    {
    }
}
