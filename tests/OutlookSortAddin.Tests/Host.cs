using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookSortAddin.Tests
{
    /// <summary>Each test stops the dialog answers it left and fails on a dialog no answer took.</summary>
    public abstract class AddinTest : IDisposable
    {
        protected Host host;

        public void Dispose()
        {
            Dialogs.StopAll();
        }
    }

    /// <summary>
    /// Outlook's part for the tests: a small mailbox in the stand-in, and the add-in started behind
    /// its licence check, as OnConnection starts it once a licence is accepted.
    /// </summary>
    public class Host
    {
        public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public readonly Outlook.Application Outlook = new Outlook.Application();
        public readonly Connect Addin = new Connect();
        public readonly Outlook.MAPIFolder Store, Inbox, SentItems, Drafts, Projects, Invoices, Archive;

        /// <summary>A fresh registry key, history file and settings, as in a new process.</summary>
        public Host(string version = "14.0.0.0")
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Selbeno", false);
            File.Delete(HistoryFile);
            AppCurrentContext.GetInstance().PluginOptions = new AppPluginOptions();
            Outlook.Version = version;
            Store = Outlook.Session.Folders.Add("Personal Folders", Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            Inbox = Store.Folders.Add("Inbox", Type.Missing);
            SentItems = Store.Folders.Add("Sent Items", Type.Missing);
            Drafts = Store.Folders.Add("Drafts", Type.Missing);
            Archive = Store.Folders.Add("Archive", Type.Missing);
            Projects = Inbox.Folders.Add("Projects", Type.Missing);
            Invoices = Inbox.Folders.Add("Invoices", Type.Missing);
        }

        public static string HistoryFile
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Selbeno\\saf.xml"; }
        }

        public static AppPluginOptions Options
        {
            get { return AppCurrentContext.GetInstance().PluginOptions; }
        }

        /// <summary>
        /// What OnConnection sets before the licence check, then what it runs behind it, then the
        /// folder tree that OnStartupComplete's refresh thread builds.
        /// </summary>
        public Host Start()
        {
            Set("applicationObject", Outlook);
            Set("_Application", Outlook);
            AppCurrentContext.GetInstance().OutlookApplication = Outlook;
            AppGeneralOperations genOps = new AppGeneralOperations();
            if (genOps.GetSettingsFromRegistry() == null)
                Assert.True(genOps.SaveSettingsToRegistry());
            Assert.True((bool)Call("InitializeAddIn"));
            Assert.True((bool)Call("AddControlsToExplorer"));
            Set("OLfolders", Outlook.Session.Folders);
            Call("RefreshOutlookData");
            return this;
        }

        public object Call(string name, params object[] args)
        {
            return typeof(Connect).GetMethod(name, Any).Invoke(Addin, args);
        }

        public void Set(string field, object value)
        {
            typeof(Connect).GetField(field, Any).SetValue(Addin, value);
        }

        public static Outlook.MailItem Mail(Outlook.MAPIFolder folder, string subject, string sender = null, string to = null)
        {
            return new Outlook.MailItem(folder) { Subject = subject, SenderName = sender, ReceivedByName = sender == null ? null : "Me", To = to };
        }

        /// <summary>A folder in the folder dialog: the typed prefix selects it, then OK.</summary>
        public static Action<frmSelectFolder> Pick(string prefix, string check = null)
        {
            return form =>
            {
                Dialogs.Type(form, prefix);
                if (check != null)
                    Dialogs.Get<CheckBox>(form, check).Checked = true;
                Dialogs.Click(form, "btnOK");
            };
        }
    }
}
