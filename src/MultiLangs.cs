/*
 * Picks the UI string table for the current thread's culture. Setup maps the culture name to one
 * of the XAML resource dictionaries under Langs, points the shared static dictionary at that file,
 * and records the language's native name in DetectedLang. The returned dictionary is the same
 * static object on every call, so every caller and every MultiLangs instance sees the last Source
 * that was set.
 */
using System;
using System.Windows;
using System.Threading;

namespace VelocityX
{
    internal class MultiLangs
    {
        /// <summary>
        /// Static, so one dictionary is shared by all instances; each Setup call replaces its
        /// Source instead of creating a new dictionary.
        /// </summary>
        internal static ResourceDictionary resStr = new ResourceDictionary();

        /// <summary>
        /// Holds the native-script name of the chosen language; the default branch never writes it,
        /// so there it keeps its earlier value, which starts as English.
        /// </summary>
        internal string DetectedLang = "English";

        internal ResourceDictionary Setup()
        {
            // CultureInfo.ToString gives the culture name, and the switch compares it exactly and
            // case-sensitively, so only the listed names match: for example pt-PT loads the pt-BR
            // file and sets Português, while fr-CA or en-US falls to the English default.
            switch (Thread.CurrentThread.CurrentCulture.ToString())
            {
                case "zh-CHT": //Chinese, traditional
                case "zh-TW": //Chinese, Taiwan
                case "zh-HK": //Chinese, Hong Kong
                    resStr.Source = new Uri("Langs\\StringVelocityX.zh-TW.xaml", UriKind.Relative);
                    DetectedLang = "繁體中文";
                    break;
                case "zh-CHS": //Chinese, simplified
                case "zh-CN": //Chinese, China
                    resStr.Source = new Uri("Langs\\StringVelocityX.zh-CN.xaml", UriKind.Relative);
                    DetectedLang = "简体中文";
                    break;
                case "ru-RU": //Russian
                    resStr.Source = new Uri("Langs\\StringVelocityX.ru-RU.xaml", UriKind.Relative);
                    DetectedLang = "Русский";
                    break;
                case "pt-PT": //Portuguese
                case "pt-BR": //Portuguese, Brazil
                    resStr.Source = new Uri("Langs\\StringVelocityX.pt-BR.xaml", UriKind.Relative);
                    DetectedLang = "Português";
                    break;
                case "ko-KR": //Korean
                    resStr.Source = new Uri("Langs\\StringVelocityX.ko-KR.xaml", UriKind.Relative);
                    DetectedLang = "한국어";
                    break;
                case "ja-JP": //Japanese
                    resStr.Source = new Uri("Langs\\StringVelocityX.ja-JP.xaml", UriKind.Relative);
                    DetectedLang = "日本語";
                    break;
                case "es-ES": //Spanish
                    resStr.Source = new Uri("Langs\\StringVelocityX.es-ES.xaml", UriKind.Relative);
                    DetectedLang = "Español";
                    break;
                case "fr-FR": //French
                    resStr.Source = new Uri("Langs\\StringVelocityX.fr-FR.xaml", UriKind.Relative);
                    DetectedLang = "Français";
                    break;
                case "de-DE": //German
                    resStr.Source = new Uri("Langs\\StringVelocityX.de-DE.xaml", UriKind.Relative);
                    DetectedLang = "Deutsch";
                    break;
                case "th-TH": //Thai
                    resStr.Source = new Uri("Langs\\StringVelocityX.th-TH.xaml", UriKind.Relative);
                    DetectedLang = "ไทย";
                    break;
                case "pl-PL": //Polish
                    resStr.Source = new Uri("Langs\\StringVelocityX.pl-PL.xaml", UriKind.Relative);
                    DetectedLang = "Polski";
                    break;
                case "it-IT": //Italian
                    resStr.Source = new Uri("Langs\\StringVelocityX.it-IT.xaml", UriKind.Relative);
                    DetectedLang = "Italiano";
                    break;
                default:
                    //English, or other not supported language language
                    resStr.Source = new Uri("Langs\\StringVelocityX.xaml", UriKind.Relative);
                    break;
            }
            return resStr;
        }
    }


}
