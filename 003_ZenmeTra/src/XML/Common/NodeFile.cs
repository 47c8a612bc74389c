/*
 * Reads one file node: its source path (src), its locale and, where the file is encrypted, the
 * crypto mode that it was encrypted with (encryption, a CryptoMode name). A file without the
 * encryption attribute is not encrypted.
 */
using System;
using System.Xml;
using ZenmeTra.Security;

namespace ZenmeTra.XML.Common
{
    public class NodeFile
    {
        private string src;
        private string locale;
        private CryptoMode encryptionMode = CryptoMode.NONE;

        public string Src
        {
            get { return src; }
        }
        public string Locale
        {
            get { return locale; }
        }
        public bool IsEncrypted
        {
            get { return encryptionMode != CryptoMode.NONE; }
        }
        public CryptoMode EncryptionMode
        {
            get { return encryptionMode; }
        }

        public NodeFile(XmlNode file)
        {
            src = file.Attributes["src"].Value;
            if (file.Attributes["locale"] != null)
            {
                locale = file.Attributes["locale"].Value;
            }
            if (file.Attributes["encryption"] != null)
            {
                encryptionMode = (CryptoMode)Enum.Parse(typeof(CryptoMode), file.Attributes["encryption"].Value, true);
            }
        }
    }
}
