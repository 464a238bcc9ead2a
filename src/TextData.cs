/*
 * Static localized strings for two dialogs, a rating request and a purchase notice. Each one is
 * chosen on every access from Application.systemLanguage: Japanese gets the Japanese text and
 * every other language gets English.
 */
using UnityEngine;

public static class TextData
{
    static public string rateItNow
    {
        get
        {
            // The language is read on each get and nothing is cached, so a change of system
            // language is reflected by the next access.
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "【Journey.】をいいなと感じたら、ぜひレビューをしてください！";
                default:
                    return "If you liked Journey., please rate this app!";
            }
        }
    }
    /// <summary>
    /// Accept label for the rating request; rateItNow_No below supplies the matching decline label.
    /// </summary>
    static public string rateItNow_Yes
    {
        get
        {
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "レビューする";
                default:
                    return "Rate it, now!";
            }
        }
    }
    static public string rateItNow_No
    {
        get
        {
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "しない";
                default:
                    return "No thanks";
            }
        }
    }

    /* 購入の際の注意書き.
     */
    static public string purchaseNotice
    {
        get
        {
            // Shown before a purchase; the English text warns that the item is lost when save data
            // or the app is deleted.
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "このアイテムは、本アプリや端末のセーブデータを削除すると消えます。ご注意ください。";
                default:
                    return "This item will be invalidated when delete save data or this app.";
            }
        }
    }
    /// <summary>
    /// Confirm label for the purchase notice; the English wording asks for agreement, while the
    /// Japanese one names the purchase.
    /// </summary>
    static public string purchaseNotice_Yes
    {
        get
        {
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "購入する";
                default:
                    return "Agree";
            }
        }
    }
    /// <summary>
    /// Cancel label paired with purchaseNotice_Yes as the notice's second choice.
    /// </summary>
    static public string purchaseNotice_No
    {
        get
        {
            var lang = Application.systemLanguage;
            switch (lang)
            {
                case SystemLanguage.Japanese:
                    return "キャンセル";
                default:
                    return "Cancel";
            }
        }
    }
}
