/*
 * Plain data holders with public string fields, all null until filled: one for an update-check
 * reply, one for a file-list entry.
 */
namespace Dradato.Unity.UI.Prefabs.Updater
{
    /// <summary>
    /// 请求json文件 
    /// </summary>
    public class RequestJson
    {
        public string status = null;

        public string msg = null;

        public string url = null;
    }

    /// <summary>
    /// XML文件结构
    /// </summary>
    public class XmlFile
    {
        public string md5 = null;

        /// <summary>
        /// Size is held as text, not a number.
        /// </summary>
        public string size = null;

        public string path = null;
    }
}
