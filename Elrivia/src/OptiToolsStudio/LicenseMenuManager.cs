using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Elrivia.Xml;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The licence installed for the company. A licence counts only when it is signed for the
    /// application's signing key; without one the application is unlicensed.
    /// </summary>
    public class LicenseMenuManager
    {
        private const string LicenseFileName = "licence.xml";

        /// <summary>
        /// Reads the licence file of the company from the user's application data folder.
        /// </summary>
        public LicenseMenuManager(string companyName)
        {
            try
            {
                ReadLicense(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    companyName, LicenseFileName));
            }
            catch
            {
                // A missing or unreadable licence file, or a key that cannot be used, leaves the
                // application unlicensed.
            }
        }

        /// <summary>
        /// The licence type; 0 without a valid licence.
        /// </summary>
        public int LicenseStatus { get; private set; }

        /// <summary>
        /// The licence text shown to the user.
        /// </summary>
        public string LicenseDescription { get; private set; } = "Unlicensed";

        /// <summary>
        /// The user ID of the licence (see Users); 0 without a valid licence.
        /// </summary>
        public uint UserId { get; private set; }

        /// <summary>
        /// Reads &lt;Licence&gt; with Status, UserId, Description and Signature, the base-64 RSA
        /// SHA-256 signature of "Status;UserId;Description". The values are taken only when the
        /// signature holds.
        /// </summary>
        private void ReadLicense(string fileName)
        {
            XmlNode licence = NodeReader.GetMandatorySingleChildNode(Elrivia.Xml.File.LoadDocument(fileName), "Licence");
            int status = NodeReader.GetIntFromSingleChildNode(licence, "Status");
            uint userId = NodeReader.GetUIntFromSingleChildNode(licence, "UserId");
            string description = NodeReader.GetStringFromSingleChildNode(licence, "Description");
            byte[] signature = Convert.FromBase64String(NodeReader.GetStringFromSingleChildNode(licence, "Signature"));
            byte[] signedData = Encoding.UTF8.GetBytes(status + ";" + userId + ";" + description);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(Branding.signingKeyPublic);
                if (!rsa.VerifyData(signedData, "SHA256", signature))
                {
                    return;
                }
            }

            LicenseStatus = status;
            UserId = userId;
            LicenseDescription = description;
        }
    }
}
