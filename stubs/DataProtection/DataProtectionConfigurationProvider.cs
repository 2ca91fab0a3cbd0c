// Stand-in for the DPAPI protected-configuration provider, which Mono lacks (its provider of that
// name throws NotSupportedException). It encrypts and decrypts a section with ProtectedData for the
// current user. A program registers it under the name DataProtectionConfigurationProvider in the
// configProtectedData section of its own config file.
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace DataProtection
{
    public class DataProtectionConfigurationProvider : ProtectedConfigurationProvider
    {
        public override XmlNode Encrypt(XmlNode node)
        {
            byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(node.OuterXml), null, DataProtectionScope.CurrentUser);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<EncryptedData><CipherData><CipherValue>" + Convert.ToBase64String(cipher) + "</CipherValue></CipherData></EncryptedData>");
            return doc.DocumentElement;
        }

        /// <summary>Mono hands in the document that holds the EncryptedData element, .NET the element itself.</summary>
        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            byte[] cipher = Convert.FromBase64String(encryptedNode.SelectSingleNode(".//CipherValue").InnerText);
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser)));
            return doc.DocumentElement;
        }
    }
}
