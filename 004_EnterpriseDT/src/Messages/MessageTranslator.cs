using System;
using System.Globalization;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;

namespace Messages
{
    /// <summary>
    /// Turns a reply's MessageID and arguments into its text in a culture.
    /// </summary>
    internal interface IMessageTranslator
    {
        string Translate(CultureInfo culture, MessageID messageId, params object[] messageArgs);

        bool IsCultureSupported(CultureInfo culture);

        string GetLanguageNameNativeAlias(CultureInfo culture);
    }

    /// <summary>
    /// Reads the reply texts from the configuration's LanguageMessage table: the text stored
    /// for the culture's language, else the one stored for the default language, formatted with
    /// the reply's arguments.
    /// </summary>
    internal class MessageTranslator : IMessageTranslator
    {
        internal const string DefaultLanguage = "en";

        private ConfigDataSet config;

        internal MessageTranslator(ConfigDataSet config)
        {
            this.config = config;
        }

        public string Translate(CultureInfo culture, MessageID messageId, params object[] messageArgs)
        {
            string text = null;
            if (culture != null)
                text = config.GetMessage(culture.TwoLetterISOLanguageName, messageId.ToString());
            if (text == null)
                text = config.GetMessage(DefaultLanguage, messageId.ToString());
            if (text == null)
                throw new ConfigException("No text for message {0}", messageId);
            return messageArgs != null && messageArgs.Length > 0 ? String.Format(text, messageArgs) : text;
        }

        public bool IsCultureSupported(CultureInfo culture)
        {
            return config.Language.FindByLanguageID(culture.TwoLetterISOLanguageName) != null;
        }

        /// <summary>
        /// The name of the culture's language as the configuration stores it, else the culture's
        /// own name for it.
        /// </summary>
        public string GetLanguageNameNativeAlias(CultureInfo culture)
        {
            ConfigDataSet.LanguageRow row = config.Language.FindByLanguageID(culture.TwoLetterISOLanguageName);
            return row != null && !row.IsNameNull() ? row.Name : culture.NativeName;
        }
    }
}
