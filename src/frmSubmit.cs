/*
 * Modal dialog that saves the design's export XML to a file named after the drawing and uploads it
 * to a server with the credentials the user enters. On load it reads the server address, saved
 * credentials and a debug flag from a mapped configuration file under the data path, so the caller
 * has to set the public fields before showing it. A successful upload writes the credentials back
 * into that configuration with the appSettings section encrypted. In debug mode it keeps a step
 * log and the saved XML file; otherwise the file is deleted after the upload attempt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Configuration;
using System.Net;

namespace PelvoLix
{
    public partial class frmSubmit : Form
    {
        public string m_sTitle = String.Empty;
        public string m_sXml = String.Empty;
        public string m_sExportPath = String.Empty;
        public string m_sDataPath = String.Empty;
        /// <summary>
        /// Read from ServerURL at load; stays empty if the configuration lacks the key or fails to
        /// open.
        /// </summary>
        string m_sWebserviceURL = String.Empty;

        /// <summary>
        /// When true, AppendToLogFile writes and the exported file is kept.
        /// </summary>
        bool m_bDebug = false;

        /// <summary>
        /// Kept after load so SetAppSettings saves into the same file; stays null if opening it
        /// threw.
        /// </summary>
        System.Configuration.Configuration m_config = null;

        public frmSubmit()
        {
            InitializeComponent();
        }

        private void frmSubmit_Load(object sender, EventArgs e)
        {
            try
            {
                // Path.Combine adds a separator only if m_sDataPath lacks one.
                string sConfigPath = System.IO.Path.Combine(m_sDataPath, "Config\\Obtario\\PelvoLix.dll.config");
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = sConfigPath;
                m_config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                if (m_config != null)
                {
                    m_sWebserviceURL = GetAppSetting(m_config, "ServerURL");

                    this.txtUsername.Text = GetAppSetting(m_config, "ConnectUser");
                    this.txtPassword.Text = GetAppSetting(m_config, "ConnectPass");
                    // GetAppSetting returns empty rather than null for a missing key, so ToLower
                    // never sees null here; "True" or "TRUE" also turn debug on.
                    m_bDebug = GetAppSetting(m_config, "Debug").ToLower().CompareTo("true") == 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Configuration file error: " + ex.Message);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            string sLogPath = m_sExportPath + "Log_Obtario.log";

            try
            {
                XmlDocument docGetData = new XmlDocument();
                AppendToLogFile("Loading XML string", sLogPath);
                docGetData.LoadXml(m_sXml);

                //Get Doc Name For File name
                string sFileName = GetXmlValue(ref docGetData, "/Project/Design/Document/FileName", "2020ExportKit");
                // Strips only the last extension: "Kitchen.v2.kit" becomes "Kitchen.v2" and then
                // "Kitchen.v2.xml"; with no FileName node the default gives "2020ExportKit.xml".
                int iDotIndex = sFileName.LastIndexOf(".");
                if (iDotIndex >= 0)
                    sFileName = sFileName.Remove(iDotIndex);
                sFileName = sFileName + ".xml";  //make xml file name same as drawing name
                sFileName = m_sExportPath + sFileName;
                AppendToLogFile("Saving XML to file", sLogPath);
                AppendToLogFile(sFileName, sLogPath);
                docGetData.Save(sFileName);
                AppendToLogFile("XML saved to disk", sLogPath);

                string sUserName = txtUsername.Text.Trim();
                string sPassword = txtPassword.Text.Trim();

                // A failed upload has already shown its message in UploadFile; the form still
                // closes below, and the saved credentials change only on success.
                if (this.UploadFile(sFileName, sUserName, sPassword))
                {
                    AppendToLogFile("The XML file was successfully uploaded to webserver", sLogPath);
                    this.SetAppSettings(sUserName, sPassword);
                }

                // Outside debug mode the file is removed whether or not the upload succeeded.
                if(!m_bDebug)
                    System.IO.File.Delete(sFileName);

                this.Close();
            }
            catch (Exception ex)
            {
                // An exception before Close, such as malformed XML or a failed save, leaves the
                // dialog open so the user can retry or close it.
                MessageBox.Show("export error: " + ex.Message, m_sTitle);
            }
        }

        /// <summary>
        /// Gives the value for key, or an empty string when the key is absent or its value is
        /// empty.
        /// </summary>
        string GetAppSetting(System.Configuration.Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (element != null)
            {
                string value = element.Value;
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds or updates both credential keys, encrypts the appSettings section with the
        /// DPAPI-based provider the first time, saves only modified parts back to the mapped file
        /// and refreshes the cached section.
        /// </summary>
        void SetAppSettings(string sUserName, string sPassword)
        {
            if (m_config != null)
            {
                var settings = this.m_config.AppSettings.Settings;
                if (settings["ConnectUser"] == null)
                    settings.Add("ConnectUser", sUserName);
                else
                    settings["ConnectUser"].Value = sUserName;

                if (settings["ConnectPass"] == null)
                    settings.Add("ConnectPass", sPassword);
                else
                    settings["ConnectPass"].Value = sPassword;

                SectionInformation sectionInfo = this.m_config.AppSettings.SectionInformation;
                if (!sectionInfo.IsProtected)
                {
                    sectionInfo.ProtectSection("DataProtectionConfigurationProvider");
                    // Makes the newly protected section get written even though Modified mode
                    // saves only changes.
                    sectionInfo.ForceSave = true;
                }

                this.m_config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(m_config.AppSettings.SectionInformation.Name);
            }
        }

        bool UploadFile(string sFilePath, string sUserName, string sPassword)
        {
            try
            {
                using (WebClient fileTransferClient = new WebClient())
                {
                    fileTransferClient.Credentials = new NetworkCredential(sUserName, sPassword);
                    // WebClient sends the file as a POST to the configured URL; only WebException
                    // is caught here, so other exception types reach btnSubmit_Click's catch,
                    // which then skips the delete and Close.
                    fileTransferClient.UploadFile(m_sWebserviceURL, sFilePath);
                }
            }
            catch (WebException ex)
            {
                MessageBox.Show("Webservice Error: " + ex.Message, m_sTitle);
                return false;
            }

            MessageBox.Show("Successfully export to Obtario server.", m_sTitle);
            return true;
        }
        /// <summary>
        /// Inner text of the first node matching the XPath, or defvalue when the document is null
        /// or nothing matches.
        /// </summary>
        string GetXmlValue(ref XmlDocument docGetData, string XmlNodeName, string defvalue)
        {
            //Get Data from XML File
            string strReturnValue = defvalue;
            XmlNode nodeSelected = null;

            if (docGetData != null)
            {
                nodeSelected = docGetData.SelectSingleNode(XmlNodeName);
                if (nodeSelected != null)
                    strReturnValue = nodeSelected.InnerText;
            }

            return strReturnValue;
        }


        /// <summary>
        /// Appends one line per call, creating the file if needed, and does nothing unless debug is
        /// on.
        /// </summary>
        void AppendToLogFile(string sLogMsg, string sLogPath)
        {
            if (m_bDebug)
            {
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(sLogPath, true))
                {
                    file.WriteLine(sLogMsg);
                }
            }
        }
    }
}
