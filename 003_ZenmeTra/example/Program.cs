/*
 * ZenmeTra example: run from 003_ZenmeTra (the folder that holds DATA/). Loads the config (the
 * first start copies DATA/system/config.xml to DATA/user/), prints the default language and the
 * active graphics preset, prints one label in two languages and writes one log line to DATA/logs.
 */
using System;
using ZenmeTra.Logging;
using ZenmeTra.XML.Config;
using ZenmeTra.XML.Label;

namespace ZenmeTra.Example
{
    public static class Program
    {
        public static void Main()
        {
            XMLConfig config = XMLConfig.Instance;
            Console.WriteLine("Default language: " + config.DefaultLanguage.LocaleCode);
            ConfigGraphics preset = config.getActiveGraphicPreset();
            Console.WriteLine("Graphics preset: " + preset.Preset + " (" + preset.DisplayResString + ", " + preset.MaxFPS + " fps)");

            LabelXMLParser labels = LabelXMLParser.Instance;
            foreach (string language in new string[] { "en_GB", "de_DE" })
            {
                labels.CurrentLanguage = language;
                Console.WriteLine("Label welcome [" + language + "]: " + labels.getLabelText("welcome"));
            }

            ApplicationLogger.Instance.info("Example run finished");
            Console.WriteLine("Log line written to " + PathDefinitions.PATH_WIN_LOGS);
        }
    }
}
