/*
 * Handles host notifications for an add-in that exports the current design's data as XML and
 * passes it to a submit dialog. During the registration notification it registers a custom menu
 * and keeps the returned id. When a selection notification carries that same id, it checks the
 * license and reads a parameter fragment from a file under the data path. It then asks the
 * document for its export data using that fragment, makes sure the export folder exists and opens
 * the dialog. A failure at any of these steps shows a message box and ends the export.
 */
using System;
using System.Text;
using API2020Interface;

using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Xml;
using System.IO;

namespace PelvoLix
{
    public class ObtarioExp_App_Notifications : IMNotificationTarget
    {
        public string m_sBinPath;
        public string m_sDataPath;
        public string m_sPrefKitPath;

        ResourceManager m_rm;
        string m_sTitle;
        /// <summary>
        /// Id returned by menu registration; it stays 0 until then, and selection notifications are
        /// matched against it.
        /// </summary>
        int m_iMenuID;

        public ObtarioExp_App_Notifications()
        {
            m_rm = new System.Resources.ResourceManager("PelvoLix.Properties.Resources", Assembly.GetExecutingAssembly());
            m_sTitle = m_rm.GetString("APPLICATION_TITLE");
        }
        ~ObtarioExp_App_Notifications()
        {
            m_rm = null;
        }

        /// <summary>
        /// Returns true whichever notification arrives; ids other than the two handled here are
        /// ignored.
        /// </summary>
        public virtual bool Notify(IMTransactionContext transaction)
        {

            switch (transaction.NotificationId)
            {
                case NotificationId.ID_REGISTRATION_PHASE:
                    RegisterCustomMenu();
                    break;

                case NotificationId.ID_460_BROKER_PO_SELECT:
                    {
                        // Only selections of this add-in's own menu lead to an export; other menus
                        // raising the same notification fall through.
                        if (transaction.GetCustomMenu() == m_iMenuID) 
                        {
                            IMDocument doc = (IMDocument)transaction.GetReqDocument();
                            if (doc != null)
                                ExportToObtario(doc);
                        }
                    }
                    break;
            }

            return true;
        }

        void RegisterCustomMenu()
        {
            string sMenuName = "Design";
            string sMenuCaption = m_rm.GetString("MENU_CAPTION");
            string sMenuToolTip = sMenuCaption;
            int iMenuOrder = 30;
            IMApp app = Global.App;
           
            // The returned id is what Notify compares against, so this has to run in the
            // registration phase before any selection can match.
            m_iMenuID = app.RegisterCustomMenuAddins(
                            sMenuName,
                            sMenuCaption,
                            sMenuCaption,
                            sMenuToolTip,
                            iMenuOrder,
                            IntPtr.Zero,
                            IntPtr.Zero,
                            true,
                            true,
                            32981);
        }

        void ExportToObtario(IMDocument doc)
        {
            if(!ValidAIMLicense())
                return;
           
            string sXmlData = this.GetDataFromDesign(doc);
            if (String.IsNullOrEmpty(sXmlData))
            {
                MessageBox.Show("There is no data available. The returned string from 20-20 Design was empty.", m_sTitle);
                return;
            }

            // GetDataFromDesign has already forced m_sDataPath to end with a backslash (an empty
            // result returns above), so plain concatenation gives a folder such as
            // "D:\Data\Export\Obtario\".
            string sExportPath =  m_sDataPath + "Export\\Obtario\\";
            if (!Directory.Exists(sExportPath))
                Directory.CreateDirectory(sExportPath);

            frmSubmit frmDlg = new frmSubmit();

            frmDlg.m_sTitle = m_sTitle;
            frmDlg.m_sXml = sXmlData;
            frmDlg.m_sExportPath = sExportPath;
            frmDlg.m_sDataPath = m_sDataPath;

            // The dialog does the saving and uploading; it is modal, so Dispose runs only after it
            // closes.
            frmDlg.ShowDialog();
            frmDlg.Dispose();
        }

        /// <summary>
        /// True only when the host's InitUbiwmeDoc(6) call succeeds; otherwise the user is told and
        /// the export stops before any data is requested.
        /// </summary>
        bool ValidAIMLicense()
        {
            IMApp app = Global.App;
            if (app.InitUbiwmeDoc(6))
                return true;

            MessageBox.Show("Please verify the license of Application Integration", m_sTitle);
            return false;
        }

        string GetDataFromDesign(IMDocument doc)
        {
            string sXMLData = string.Empty;
            string sXmlParam = string.Empty;

            //Use 2020Export INS to get data
            if (GetXmlParamStr(ref sXmlParam))
            {
                // Reached only when the parameter file gave a Standard fragment; the fragment is
                // set on a get-data spec from the export factory, and the document fills that spec
                // through GetSpec.
                IMApp app = Global.App;
                IMFactoryClass pExportFactory = app.GetMFactoryClass(FACTORY_TYPE.MF2020_EXPORT);
                IMSpecGetData pGetDataSpec = (IMSpecGetData)pExportFactory.NewSpec(ClassIdSpec.CLSID_SPEC_2020_GETDATA);
                pGetDataSpec.SetParam(sXmlParam);
                doc.GetSpec(pGetDataSpec);

                if (pGetDataSpec != null)
                {
                    string strGetDataResult = pGetDataSpec.GetValue();
                    // An empty result leaves sXMLData empty, and ExportToObtario then shows its
                    // no-data message.
                    if (strGetDataResult.Length > 0)
                        sXMLData = strGetDataResult;

                }
                else
                {
                    string sMsg = m_rm.GetString("GETDATA_STRING_EMPTY");
                    MessageBox.Show(sMsg, m_sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
               
            // Empty whenever the parameter file fails or the host returns nothing, which
            // ExportToObtario treats as no data.
            return sXMLData;
        }

        /// <summary>
        /// On success sXmlParam holds the first Report/Standard element of InputParameter.xml with
        /// its own tags, e.g. "&lt;Standard&gt;...&lt;/Standard&gt;"; a missing node, an empty
        /// fragment or any load or parse exception shows a message and returns false with sXmlParam
        /// empty.
        /// </summary>
        bool GetXmlParamStr(ref string sXmlParam)
        {
            sXmlParam = "";
            // Changes the shared field itself, so later concatenations in ExportToObtario see the
            // backslash too; a null path throws here, outside the try.
            if (!m_sDataPath.EndsWith("\\"))
                m_sDataPath += "\\";

            string strInputParameterFile = m_sDataPath + "Config\\Obtario\\InputParameter.xml";

            string strErrorMsg = string.Empty;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (xmlDoc != null)
                {
                    // Throws for a missing file or malformed XML, which the catch below turns into
                    // a message and a false result.
                    xmlDoc.Load(strInputParameterFile);
                    if (xmlDoc.SelectSingleNode("Report/Standard") != null)
                    {
                        string strStandardNode = xmlDoc.SelectSingleNode("Report/Standard").OuterXml;

                        if (strStandardNode.Length > 0)
                        {
                            sXmlParam += strStandardNode;
                            return true;
                        }

                        strErrorMsg = m_rm.GetString("STANDARD_NODE_IS_EMPTY");
                        MessageBox.Show(strErrorMsg, m_sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        strErrorMsg = m_rm.GetString("STANDARD_NODE_NOT_FOUND");
                        MessageBox.Show(strErrorMsg, m_sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    xmlDoc = null;
                }
                else
                {
                    strErrorMsg = m_rm.GetString("CANNOT_CREATE_XML_DOC");
                    MessageBox.Show(strErrorMsg, m_sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch
            {
                strErrorMsg = m_rm.GetString("CANOT_GET_XML_PARAM");
                MessageBox.Show(strErrorMsg, m_sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }
    }
}
