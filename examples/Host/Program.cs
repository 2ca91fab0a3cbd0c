// Example host: does the host program's part for the add-in, through the host API stand-in in
// stubs/API2020Interface, and no more.
using System;
using System.IO;
using API2020Interface;
using PelvoLix;
using Tech2020.AddIns;

namespace Host
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Exactly two arguments are needed: the data folder and the design XML file. Any other
            // count prints usage and exits with code 2.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Host.exe DATAPATH DESIGN.xml   (DATAPATH holds Config/Obtario)");
                return 2;
            }
            IMApp app = new IMApp();
            app.SetProfileString("", "BinPath", AppDomain.CurrentDomain.BaseDirectory);
            app.SetProfileString("", "DataPath", args[0]);
            app.SetProfileString("prf_user", "PrefKitPath", args[0]);
            Global.App = app;

            ObtarioExp_IAddin addIn = new ObtarioExp_IAddin();
            addIn.Register(new IMHandlerAddIn(app));
            // Deliver reaches only targets whose filter holds ID_REGISTRATION_PHASE. The menu
            // entries printed next are read after this delivery.
            app.Deliver(new IMTransactionContext(NotificationId.ID_REGISTRATION_PHASE));
            foreach (MenuEntry entry in app.Menus)
                Console.WriteLine("Menu entry: " + entry.Menu + " > " + entry.Caption + " (ID " + entry.Id + ")");

            Console.WriteLine("Selecting Design > Export to Obtario... with " + args[1]);
            // SelectMenu finds the entry with First, so it throws InvalidOperationException if
            // registration added no matching entry. The whole design file is read into memory as
            // the document's XML.
            app.SelectMenu("Design", "Export to Obtario...", new IMDocument(File.ReadAllText(args[1])));

            addIn.Unregister();
            Console.WriteLine("Add-in unregistered");
            return 0;
        }
    }
}
