using System;
using System.IO;
using System.Reflection;
using System.Xml;
using API2020Interface;
using Tech2020.AddIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvoLix.Tests
{
    public class ExportTests
    {
        const string Design = "<Project><Design><Document><FileName>Kitchen.kit</FileName></Document></Design></Project>";

        /// <summary>A DataPath in a new temporary folder, holding copies of the Config/Obtario files that the build ships.</summary>
        public static string NewDataPath()
        {
            // The "N" format gives 32 hex digits with no hyphens. The trailing "/" lets callers
            // append "Config/Obtario" directly.
            string dataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dataPath + "Config/Obtario");
            // Directory.GetFiles throws DirectoryNotFoundException if the build output holds no
            // Config/Obtario folder.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Obtario")))
                File.Copy(file, dataPath + "Config/Obtario/" + Path.GetFileName(file));
            return dataPath;
        }

        static AddIn RegisteredAddIn(IMApp app)
        {
            AddIn addIn = new AddIn();
            addIn.Register(new IMHandlerAddIn(app));
            app.Deliver(new IMTransactionContext(NotificationId.ID_REGISTRATION_PHASE));
            return addIn;
        }

        [Fact]
        public void AnotherAddInsMenuSelectionIsIgnored()
        {
            IMApp app = AddInTests.NewApp(NewDataPath());
            RegisteredAddIn(app);
            // The add-in's own entry got ID 1, so this one gets ID 2. Selecting it delivers the
            // select notification with menu ID 2, which the add-in is expected to pass over
            // without a message or a data request.
            app.RegisterCustomMenuAddins("Design", "Other...", "Other...", "", 40, IntPtr.Zero, IntPtr.Zero, true, true, 0);
            IMDocument doc = new IMDocument(Design);

            Assert.Empty(MessageBoxes.During(() => app.SelectMenu("Design", "Other...", doc)));
            Assert.Null(doc.RequestedParam);
        }

        [Fact]
        public void ExportStopsAtTheRefusedLicence()
        {
            string dataPath = NewDataPath();
            IMApp app = AddInTests.NewApp(dataPath);
            RegisteredAddIn(app);
            IMDocument doc = new IMDocument(Design);

            Assert.Equal(new[] { "Please verify the license of Application Integration" },
                MessageBoxes.During(() => app.SelectMenu("Design", "Export to Obtario...", doc)));
            Assert.Null(doc.RequestedParam);
            Assert.False(Directory.Exists(dataPath + "Export"));
        }

        static string GetDataFromDesign(AddIn addIn, IMDocument doc)
        {
            // GetMethod returns null if the name or binding flags don't match, and Invoke then
            // throws NullReferenceException. Exceptions thrown inside the method arrive wrapped in
            // TargetInvocationException.
            MethodInfo method = typeof(ObtarioExp_App_Notifications).GetMethod("GetDataFromDesign", BindingFlags.NonPublic | BindingFlags.Instance);
            return (string)method.Invoke(addIn.Handler, new object[] { doc });
        }

        [Fact]
        public void BehindTheLicenceTheStandardNodeIsHandedToTheSpecAndTheDesignComesBack()
        {
            string dataPath = NewDataPath();
            AddIn addIn = RegisteredAddIn(AddInTests.NewApp(dataPath));
            IMDocument doc = new IMDocument(Design);
            XmlDocument parameters = new XmlDocument();
            parameters.Load(dataPath + "Config/Obtario/InputParameter.xml");

            Assert.Equal(Design, GetDataFromDesign(addIn, doc));
            // The parameter handed to the spec must equal the OuterXml of Report/Standard in the
            // copied InputParameter.xml.
            Assert.Equal(parameters.SelectSingleNode("Report/Standard").OuterXml, doc.RequestedParam);
        }

        [Theory]
        [InlineData("<Report><Other /></Report>", "Standard Node not found")]
        [InlineData(null, "Cannot get XmlParam String")]
        public void AMissingStandardNodeOrFileShowsItsMessageAndGivesNoData(string inputParameter, string message)
        {
            string dataPath = NewDataPath();
            // The null case only deletes the file. The other case replaces it with XML that has no
            // Standard node.
            File.Delete(dataPath + "Config/Obtario/InputParameter.xml");
            if (inputParameter != null)
                File.WriteAllText(dataPath + "Config/Obtario/InputParameter.xml", inputParameter);
            AddIn addIn = RegisteredAddIn(AddInTests.NewApp(dataPath));
            IMDocument doc = new IMDocument(Design);
            string data = null;

            Assert.Equal(new[] { message }, MessageBoxes.During(() => data = GetDataFromDesign(addIn, doc)));
            // The method is expected to return "" rather than null, and never to ask the document
            // for data.
            Assert.Equal("", data);
            Assert.Null(doc.RequestedParam);
        }
    }
}
