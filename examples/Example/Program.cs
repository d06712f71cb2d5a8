// Does Outlook's part and no more: builds a small mailbox in the Outlook stand-in and loads the
// add-in as Outlook would. With the licensing stand-in, which refuses every key, the add-in shows
// its licence message and does not start, so the ribbon ids get no XML. Under Xvfb no one can
// click, so each dialog that opens is printed and closed, as if its user pressed OK.
using System;
using System.Windows.Forms;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;

class Program
{
    [STAThread]
    static void Main()
    {
        Outlook.Application outlook = new Outlook.Application();
        Outlook.MAPIFolder store = outlook.Session.Folders.Add("Personal Folders", Outlook.OlItemType.olMailItem);
        Outlook.MAPIFolder inbox = store.Folders.Add("Inbox", Type.Missing);
        store.Folders.Add("Sent Items", Type.Missing);
        inbox.Folders.Add("Projects", Type.Missing);
        inbox.Folders.Add("Invoices", Type.Missing);
        new Outlook.MailItem(inbox) { Subject = "Plan for May", SenderName = "Ann Lee", ReceivedByName = "Me" };
        new Outlook.MailItem(inbox) { Subject = "Invoice 42", SenderName = "Acme", ReceivedByName = "Me" };

        Timer answer = new Timer();
        answer.Tick += delegate
        {
            foreach (Form dialog in Application.OpenForms)
            {
                Console.WriteLine("Dialog: " + dialog.Text);
                dialog.Close();
                break;
            }
        };
        answer.Start();

        OutlookSortAddin.Connect addin = new OutlookSortAddin.Connect();
        Array custom = new object[0];
        addin.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
        addin.OnStartupComplete(ref custom);
        foreach (string id in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read" })
            Console.WriteLine(id + ": " + (addin.GetCustomUI(id) ?? "(no ribbon XML)"));
        addin.OnBeginShutdown(ref custom);
        addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
    }
}
