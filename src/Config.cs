/*
 * Holds shared settings as static fields: a default server address, API path, output folder and
 * file name, the form's status messages and numeric scale factors. settingsLocation is computed
 * once, when the class is first used.
 */
using System;

namespace IntraVUE_plant_layout_exporter
{
    static class Config
    {
        public static string urlDomain = "localhost:8765";
        public static string inVisioUnits = "in";
        public static string outPath = "C:\\Users\\jdoe\\Documents\\";
        public static string apiLocation = "/iv2/api/devices?tree=1&view=1&layout=1";
        public static string fileName = "export1.vsd";

        /// <summary>
        /// Drops the last two backslash-separated parts of the working directory and keeps a
        /// trailing backslash, so C:\a\b\bin\Debug gives C:\a\b\. Fewer than three parts give an
        /// empty string.
        /// </summary>
        public static string getProjectFolder()
        {
            var dir = System.Environment.CurrentDirectory;
            var splitted = dir.Split('\\');
            var total = "";

            for(int i = 0; i < splitted.Length - 2; ++i)
            {
                total += splitted[i] + "\\";
            }

            return total;
        }

        public static string settingsLocation = getProjectFolder() + "settings.settings";
        public static string processingInfo = "Processing...";
        public static string exportFailed = "Export failed, please try again.";
        public static string exportSucceeded = "Export complete.";

        public static double paperRatio = 0.0033304843304843;
        public static float unitConverter = 0.00066808105f;
        public static float cordsToPaper = 0.20059577f;
        

    }

    

}
