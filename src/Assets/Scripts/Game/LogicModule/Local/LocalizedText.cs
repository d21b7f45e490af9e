/*
 * Displays the stored key through the Localization singleton on a legacy UI Text and/or a
 * TextMeshProUGUI on the same object, and switches font and size to match the current language.
 * Awake caches both components and the starting font size, and OnEnable refreshes once, then
 * subscribes to LocalizationMsg.Update so later language changes refresh again. Each refresh picks
 * the first font pair and the first size rule whose language list contains the current language.
 * The Text setter and the message handler both feed into the same refresh, which ends by invoking
 * onValueChange.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LocalizedText : MonoBehaviour
{
    /// <summary>
    /// Key passed to Localization.GetText, not the displayed string.
    /// </summary>
    [SerializeField] private string text;
    /// <summary>
    /// Order matters: the first pair listing the current language wins.
    /// </summary>
    public List<LanguageFontTypePair> languageFontTypePairs = new List<LanguageFontTypePair>
    {
        new LanguageFontTypePair
        {
            language = new List<string> {"Chinese"},
            font = "IPix中文像素字体"
        },
        new LanguageFontTypePair
        {
            language = new List<string> {"English"},
            font = "technofosiano"
        },
    };

    public List<LanguageFontSizePair> specialRules = new List<LanguageFontSizePair>();

    /// <summary>
    /// Size to restore when no special rule applies; if both components exist, Awake keeps the
    /// TextMeshPro size.
    /// </summary>
    private float defaultSize;

    public UnityEngine.Events.UnityEvent onValueChange;

    private Text TextCom;

    private TextMeshProUGUI TMPCom;

    /// <summary>
    /// Marks that defaultSize is already saved, so repeated refreshes in a special language don't
    /// overwrite it with the special size.
    /// </summary>
    private bool usingSpecial;

    public string Text
    {
        get => text;
        set
        {
            // Null or empty clears the shown text directly, skipping the font update and
            // onValueChange.
            if (string.IsNullOrEmpty(value))
            {
                text = value;
                if (TextCom)
                {
                    TextCom.text = "";
                }

                if (TMPCom)
                {
                    TMPCom.text = "";
                }
            }
            else
            {
                text = value;
                OnValueChange();
            }
        }
    }

    private void Awake()
    {
        TextCom = GetComponent<Text>();
        TMPCom = GetComponent<TextMeshProUGUI>();
        usingSpecial = false;
        if (TextCom)
        {
            defaultSize = TextCom.fontSize;
        }

        if (TMPCom)
        {
            defaultSize = TMPCom.fontSize;
        }
    }

    private void OnEnable()
    {
        OnValueChange();
        // Refreshes before subscribing so the text is correct immediately on enable.
        Singleton<MessageManager>.Instance.Get<LocalizationMsg>(true).RegisterHandler(LocalizationMsg.Update, (sender, args) => { OnValueChange(); });
    }

    private void OnDisable()
    {
        // Unregisters through RemoveAbout with this component, so a disabled object isn't
        // refreshed.
        Singleton<MessageManager>.Instance.Get<LocalizationMsg>(true).RemoveAbout(this);
    }

    private void OnValueChange()
    {
        var language = Singleton<Localization>.Instance.Language;
        if (TextCom)
        {
            if (!String.IsNullOrEmpty(text))
            {
                TextCom.text = Singleton<Localization>.Instance.GetText(text);
            }

            foreach (var p in languageFontTypePairs)
            {
                if (p.language.Contains(language))
                {
                    TextCom.font = Singleton<ResourceManager>.Instance.Load<Font>("Fonts/" + p.font);
                    break;
                }
            }

            var isDefault = true;
            foreach (var p in specialRules)
            {
                if (p.language.Contains(language))
                {
                    isDefault = false;
                    if (!usingSpecial)
                    {
                        // Example: default 24 and a rule of 18 saves 24 here, shows 18, and
                        // restores 24 once the language has no rule.
                        defaultSize = TextCom.fontSize;
                        usingSpecial = true;
                    }

                    TextCom.fontSize = p.size;
                    break;
                }
            }

            if (isDefault)
            {
                usingSpecial = false;
                // Legacy Text sizes are integers, so the stored float is cast.
                TextCom.fontSize = (int) defaultSize;
            }
        }

        if (TMPCom)
        {
            if (!String.IsNullOrEmpty(text))
            {
                TMPCom.text = Singleton<Localization>.Instance.GetText(text);
            }

            foreach (var p in languageFontTypePairs)
            {
                // Pairs with no TextMeshPro font are skipped, so a later pair listing the same
                // language can still match.
                if (p.language.Contains(language) && !String.IsNullOrEmpty(p.fontTMP))
                {
                    TMPCom.font = Singleton<ResourceManager>.Instance.Load<TMP_FontAsset>("Fonts/" + p.fontTMP);
                    break;
                }
            }

            var isDefault = true;
            foreach (var p in specialRules)
            {
                if (p.language.Contains(language))
                {
                    isDefault = false;
                    if (!usingSpecial)
                    {
                        defaultSize = TMPCom.fontSize;
                        usingSpecial = true;
                    }

                    TMPCom.fontSize = p.size;
                    break;
                }
            }

            if (isDefault)
            {
                usingSpecial = false;
                TMPCom.fontSize = defaultSize;
            }
        }

        // Fires after every refresh, including when neither component is present.
        onValueChange.Invoke();
    }

    [Serializable]
    public class LanguageFontTypePair
    {
        public List<string> language = new List<string>();
        public string font;
        /// <summary>
        /// Asset name under Fonts/ for TextMeshPro; font is used only by legacy Text.
        /// </summary>
        public string fontTMP;
    }

    [Serializable]
    public class LanguageFontSizePair
    {
        public List<string> language = new List<string>();

        public int size;
    }
}
