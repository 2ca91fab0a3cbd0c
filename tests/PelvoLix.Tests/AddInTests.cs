using API2020Interface;
using Tech2020.AddIns;
using Xunit;

namespace PelvoLix.Tests
{
    /// <summary>The add-in as the host loads it, with its notification handler in reach of the tests.</summary>
    public class AddIn : ObtarioExp_IAddin
    {
        /// <summary>
        /// Exposes the base class's notification handler so assertions can read the paths it picked
        /// up.
        /// </summary>
        public ObtarioExp_App_Notifications Handler { get { return m_appNotifycation; } }
    }

    public class AddInTests
    {
        /// <summary>
        /// ExportTests also uses this method. Global.App is static and is replaced on every call,
        /// so tests that use it cannot run in parallel.
        /// </summary>
        public static IMApp NewApp(string dataPath)
        {
            IMApp app = new IMApp();
            app.SetProfileString("", "BinPath", "/bin/2020/");
            app.SetProfileString("", "DataPath", dataPath);
            app.SetProfileString("prf_user", "PrefKitPath", "/kits/");
            Global.App = app;
            return app;
        }

        [Fact]
        public void RegisterAddsTheMenuEntryAndHandsOnThePaths()
        {
            IMApp app = NewApp("/data/");
            AddIn addIn = new AddIn();

            Assert.Equal(AddInRegisterStatus.REGISTERED_ACTIVE, addIn.Register(new IMHandlerAddIn(app)));
            app.Deliver(new IMTransactionContext(NotificationId.ID_REGISTRATION_PHASE));

            MenuEntry entry = Assert.Single(app.Menus);
            Assert.Equal("Design", entry.Menu);
            Assert.Equal("Export to Obtario...", entry.Caption);
            ObtarioExp_App_Notifications handler = addIn.Handler;
            // Profile keys are stored as "section|key". BinPath and DataPath are stored under
            // section "", giving "|BinPath" → "/bin/2020/". PrefKitPath is stored under
            // "prf_user", giving "prf_user|PrefKitPath" → "/kits/".
            Assert.Equal(new[] { "/bin/2020/", "/data/", "/kits/" }, new[] { handler.m_sBinPath, handler.m_sDataPath, handler.m_sPrefKitPath });
        }

        [Fact]
        public void AfterUnregisterTheAppDeliversNothing()
        {
            IMApp app = NewApp("/data/");
            AddIn addIn = new AddIn();
            addIn.Register(new IMHandlerAddIn(app));

            // Unregister comes before any delivery, so an empty menu list shows that no target
            // received the registration notification.
            addIn.Unregister();
            app.Deliver(new IMTransactionContext(NotificationId.ID_REGISTRATION_PHASE));

            Assert.Empty(app.Menus);
        }
    }
}
