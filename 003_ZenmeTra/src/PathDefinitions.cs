/*
 * Sets out the relative folder layout for data, system, user, app content, temporary, static,
 * screenshot, log and tracking files, all under "DATA/" relative to the working directory. The
 * path methods join strings on every call, so they follow a later change to PATH_WIN_DATA. The
 * derived static fields are computed only once, when the type initializes. assembleFilepathUrl
 * prefixes the data root to a file path after assembleEncFileSuffix has decided whether the ".enc"
 * suffix is added.
 */
using System ;

using ZenmeTra.Security ;
using ZenmeTra.Logging ;

namespace ZenmeTra
{
    /// <summary>
    ///  The PathDefinitions have been moved to this class. So, all stuff which contains path definitions share the same defintions
    /// </summary>
    public class PathDefinitions
    {
    #region _Paths
        public static string PATH_STATIC = "static/";
        public static string PATH_TEMP = "tmp/";
        public static string PATH_APPCMS = "appcms/";

        [System.Obsolete("use now the static function pathDataROnly() or pathDataRW() or variable PATH_WIN_DATA")]
        public static string PATH_DATA = "DATA/";
        [System.Obsolete("use now static function pathTemp()")]
        public static string PATH_DATA_TEMP = PATH_DATA + PATH_TEMP;
        [System.Obsolete("use now the static function pathSystem()")]
        public static string PATH_SYSTEM = PATH_DATA + "system/";
        [System.Obsolete("use now the static function pathUser()")]
        public static string PATH_USER = PATH_DATA + "user/";
        [System.Obsolete("use now the satic function pathAppCMS()")]
        public static string PATH_DATA_APPCMS = PATH_DATA + PATH_APPCMS;

        public static string PATH_WIN_DATA = "DATA/";
        /// <summary>
        /// Built from PATH_WIN_DATA once at type initialization, so reassigning PATH_WIN_DATA later
        /// changes neither this field nor pathStaticContent, which reads it.
        /// </summary>
        public static string PATH_WIN_STATIC = PATH_WIN_DATA + "static/";
        public static string PATH_WIN_SCREENSHOTS = PATH_WIN_DATA + "screenshots/";
        public static string PATH_WIN_LOGS = PATH_WIN_DATA + "logs/";
        public static string PATH_WIN_TRACKLOGS = PATH_WIN_DATA + "tracking/";

        public static string pathDataROnly()
        {
            return PathDefinitions.PATH_WIN_DATA;
        }

        public static string pathDataRW()
        {
            return PathDefinitions.PATH_WIN_DATA;
        }

        public static string pathUser()
        {
            return PathDefinitions.PATH_WIN_DATA + "user/";
        }

        public static string pathSystem()
        {
            return PathDefinitions.PATH_WIN_DATA + "system/";
        }

        public static string pathAppCMS()
        {
            return PathDefinitions.PATH_WIN_DATA + PathDefinitions.PATH_APPCMS;
        }

        public static string pathStaticContent()
        {
            return PathDefinitions.PATH_WIN_STATIC + "content/";
        }

        public static string pathTemp()
        {
            return PathDefinitions.PATH_WIN_DATA + PathDefinitions.PATH_TEMP;
        }



    #region _PathUrlAssembler

        public static string assembleFilepathUrl(string filepath)
        {
            return pathDataRW() + assembleEncFileSuffix(filepath);
        }
        public static string assembleEncFileSuffix(string filepath)
        {
            // Appends ".enc" only when all four conditions hold, and the EndsWith check keeps the
            // suffix from being doubled. Example: under ALL_IS_ENCRYPTED_ALWAYS with
            // CryptoMode.NEVER, "user/a.xml" becomes "user/a.xml.enc", giving the URL
            // "DATA/user/a.xml.enc". "static/logo.png" stays unchanged.
            if ((!filepath.StartsWith(PathDefinitions.PATH_STATIC)) && (SecurityHelper.CurrentBehaviour == SecurityBehaviour.ALL_IS_ENCRYPTED_ALWAYS) && (SecurityHelper.DefaultCryptoMode == CryptoMode.NEVER) && (!filepath.EndsWith(".enc")))
            {
                filepath = filepath + ".enc";
            }
            return filepath;
        }
    #endregion
    #endregion

    }
}
