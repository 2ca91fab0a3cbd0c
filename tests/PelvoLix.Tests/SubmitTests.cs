using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ObtarioServer;
using Xunit;

namespace PelvoLix.Tests
{
    public class SubmitTests : IDisposable
    {
        const string Design = "<Project><Design><Document><FileName>Kitchen.v2.kit</FileName></Document></Design></Project>";
        readonly string m_url;
        readonly string m_received = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly Server m_server;
        readonly string m_dataPath = ExportTests.NewDataPath();

        public SubmitTests()
        {
            // Port 0 lets the system pick a free port. The probe stops again so that HttpListener
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_server = new Server(m_url, "anna", "secret", m_received);
            m_server.Start();
            // Run blocks in GetContext. Closing the listener in Dispose makes GetContext throw,
            // and Run catches that and returns. The background thread does not keep the process
            // alive.
            new Thread(m_server.Run) { IsBackground = true }.Start();
        }

        public void Dispose() { m_server.Stop(); }

        string ConfigPath { get { return m_dataPath + "Config/Obtario/PelvoLix.dll.config"; } }
        string ExportPath { get { return m_dataPath + "Export/Obtario/"; } }

        void StoreSettings(string user, string password, string debug)
        {
            XmlDocument config = new XmlDocument();
            config.Load(ConfigPath);
            foreach (XmlElement setting in config.SelectNodes("/configuration/appSettings/add"))
            {
                string key = setting.GetAttribute("key");
                // ServerURL gets the server's URL, ConnectUser the user and ConnectPass the
                // password. Every other key gets the debug argument, so StoreSettings("anna",
                // "old", "false") sets all remaining keys to "false".
                setting.SetAttribute("value", key == "ServerURL" ? m_url : key == "ConnectUser" ? user : key == "ConnectPass" ? password : debug);
            }
            config.Save(ConfigPath);
        }

        /// <summary>The dialog filled and shown as ExportToObtario does it, after GetXmlParamStr has added its backslash.</summary>
        frmSubmit ShowDialog(string xml)
        {
            string dataPath = m_dataPath + "\\";
            string exportPath = dataPath + "Export\\Obtario\\";
            Directory.CreateDirectory(exportPath);
            frmSubmit dialog = new frmSubmit { m_sTitle = "Export to Obtario 3", m_sXml = xml, m_sExportPath = exportPath, m_sDataPath = dataPath };
            // Show is modeless and returns at once, so the dialog stays open for later clicks. No
            // message box may appear while it loads.
            Assert.Empty(MessageBoxes.During(dialog.Show));
            return dialog;
        }

        /// <summary>
        /// The string indexer searches only direct child controls by Name. It returns null for a
        /// control nested in a container, which makes .Text throw.
        /// </summary>
        static string Text(Form dialog, string name) { return dialog.Controls[name].Text; }

        static void Click(Form dialog, string name) { ((Button)dialog.Controls[name]).PerformClick(); }

        [Fact]
        public void SubmitUploadsTheDesignAndStoresTheCredentialsEncrypted()
        {
            StoreSettings("anna", "secret", "false");
            frmSubmit dialog = ShowDialog(Design);
            Assert.Equal(new[] { "anna", "secret" }, new[] { Text(dialog, "txtUsername"), Text(dialog, "txtPassword") });

            Assert.Equal(new[] { "Successfully export to Obtario server." }, MessageBoxes.During(() => Click(dialog, "btnSubmit")));

            XmlDocument uploaded = new XmlDocument();
            // The upload is named after the design's FileName with its last extension replaced:
            // "Kitchen.v2.kit" becomes "Kitchen.v2.xml". Loading both into XmlDocument before
            // comparing OuterXml drops whitespace that only formats the XML.
            uploaded.Load(Path.Combine(m_received, "Kitchen.v2.xml"));
            XmlDocument design = new XmlDocument();
            design.LoadXml(Design);
            Assert.Equal(design.OuterXml, uploaded.OuterXml);
            string config = File.ReadAllText(ConfigPath);
            // After a successful submit, the config holds an EncryptedData section and neither
            // credential in plain text. With debug "false", the exported XML is also removed from
            // the export folder.
            Assert.Contains("EncryptedData", config);
            Assert.DoesNotContain("anna", config);
            Assert.DoesNotContain("secret", config);
            Assert.False(File.Exists(ExportPath + "Kitchen.v2.xml"));
            Assert.True(dialog.IsDisposed);

            // A second dialog must show both credentials again, read back from the now encrypted
            // config.
            frmSubmit next = ShowDialog(Design);
            Assert.Equal(new[] { "anna", "secret" }, new[] { Text(next, "txtUsername"), Text(next, "txtPassword") });
            next.Close();
        }

        [Fact]
        public void AWrongPasswordShowsTheWebserviceErrorAndKeepsTheStoredCredentials()
        {
            StoreSettings("anna", "old", "false");
            string before = File.ReadAllText(ConfigPath);
            frmSubmit dialog = ShowDialog(Design);

            // The config holds the wrong password, so the server answers 401. One "Webservice
            // Error: " message is expected, the config must stay byte-for-byte the same, and the
            // server must store nothing.
            string message = Assert.Single(MessageBoxes.During(() => Click(dialog, "btnSubmit")));

            Assert.StartsWith("Webservice Error: ", message);
            Assert.Equal(before, File.ReadAllText(ConfigPath));
            Assert.Empty(Directory.GetFiles(m_received));
        }

        [Fact]
        public void InDebugModeTheXmlAndTheLogStay()
        {
            // With debug "true", both the exported XML and the log file are expected to stay in
            // the export folder.
            StoreSettings("anna", "secret", "true");
            frmSubmit dialog = ShowDialog(Design);

            MessageBoxes.During(() => Click(dialog, "btnSubmit"));

            Assert.True(File.Exists(ExportPath + "Kitchen.v2.xml"));
            Assert.True(File.Exists(ExportPath + "Log_Obtario.log"));
        }

        [Fact]
        public void XmlThatDoesNotParseKeepsTheDialogOpenAndCloseUploadsNothing()
        {
            StoreSettings("anna", "secret", "false");
            // "<Project>" is unterminated XML. Submit should show one "export error: " message and
            // leave the dialog open. Closing a modeless form disposes it, and nothing reaches the
            // server.
            frmSubmit dialog = ShowDialog("<Project>");

            string message = Assert.Single(MessageBoxes.During(() => Click(dialog, "btnSubmit")));
            Assert.StartsWith("export error: ", message);
            Assert.False(dialog.IsDisposed);

            Click(dialog, "btnClose");
            Assert.True(dialog.IsDisposed);
            Assert.Empty(Directory.GetFiles(m_received));
        }
    }
}
