/*
 * Drives the add-in through the entry points Outlook calls (OnConnection, ribbon callbacks,
 * command bar buttons, MailItem.Send, startup and shutdown) against a Host test double. It then
 * checks which folder each mail ends up in, what reaches the registry and what is written to the
 * history file. Each test stores a new Host in the inherited host field. A bare Host leaves the
 * activation check failing, as the first test shows, and Start is used wherever the add-in must
 * work. Dialog answers are set up with Dialogs before the call that opens the modal dialog, since
 * ShowDialog does not return until the handler closes it. Host.Options, the XMLStorage history and
 * the current-user registry key are process-wide, so each test sets the values it relies on
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using Microsoft.Win32;
using Xunit;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookSortAddin.Tests
{
    /// <summary>One test for each job of the add-in, started as Outlook starts it.</summary>
    public class JobTests : AddinTest
    {
        /// <summary>
        /// Without Start, OnConnection rejects the activation and shows a message box instead of
        /// loading. The function returned by Dialogs.AnswerMessageBox reads back the text that box
        /// showed. GetCustomUI then returns null, so no ribbon XML is handed to Outlook.
        /// </summary>
        [Fact]
        public void LoadRefusedShowsTheLicenceMessageAndNoRibbon()
        {
            host = new Host();
            Func<string> message = Dialogs.AnswerMessageBox();
            // OnConnection takes its custom array by ref, so an empty array has to be held in a
            // local variable.
            Array custom = new object[0];
            host.Addin.OnConnection(host.Outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);

            Assert.Equal("You won't be able to use TuckAway until you enter a valid activation code.", message());
            Assert.Null(host.Addin.GetCustomUI("Microsoft.Outlook.Explorer"));
        }

        /// <summary>
        /// For every ribbon id Outlook asks for, the XML must name exactly these callbacks. Each
        /// one must also resolve to a public instance method on Connect. Office binds callbacks by
        /// name at runtime, so a renamed method would only fail when the ribbon loads.
        /// </summary>
        [Fact]
        public void LoadBehindTheCheckGivesRibbonsWhoseCallbacksConnectHolds()
        {
            host = new Host().Start();
            var expected = new Dictionary<string, string[]>
            {
                { "Microsoft.Outlook.Explorer", new[] { "Ribbon_OnLoad", "On_Explorer_Ribbon_Tuckaway_Button", "On_Explorer_Ribbon_Setting_Button" } },
                { "Microsoft.Outlook.Mail.Compose", new[] { "Ribbon_OnLoad", "On_Inspector_Ribbon_TuckAwayComposeButton_Clicked", "On_Inspector_Ribbon_EditBox_Event_GetText" } },
                { "Microsoft.Outlook.Mail.Read", new[] { "Ribbon_OnLoad", "On_Inspector_Ribbon_TuckAwayReadButton_Clicked" } },
            };
            foreach (var ribbon in expected)
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(host.Addin.GetCustomUI(ribbon.Key));
                // The XPath union yields the attribute nodes in document order, so each expected
                // array follows the order the callbacks appear in the XML, not onLoad, onAction,
                // getText grouping.
                var callbacks = xml.SelectNodes("//@onLoad|//@onAction|//@getText").Cast<XmlAttribute>().Select(a => a.Value).ToArray();
                Assert.Equal(ribbon.Value, callbacks);
                foreach (string callback in callbacks)
                    Assert.NotNull(typeof(Connect).GetMethod(callback, BindingFlags.Public | BindingFlags.Instance));
            }
        }

        /// <summary>
        /// The first move files the mail through the picker answered with "proj". That filing is
        /// then what the picker suggests for a reply whose subject differs only by the "RE: "
        /// prefix.
        /// </summary>
        [Fact]
        public void MoveFilesTheSelectedMailAndPredictsItsFolderNextTime()
        {
            host = new Host().Start();
            Outlook.MailItem mail = Host.Mail(host.Inbox, "Budget", "Ann");
            host.Outlook.ActiveExplorer().AddToSelection(mail);
            Dialogs.Answer(Host.Pick("proj"));
            host.Addin.On_Explorer_Ribbon_Tuckaway_Button(null);
            Assert.Same(host.Projects, mail.Parent);

            Outlook.MailItem reply = Host.Mail(host.Inbox, "RE: Budget", "Bob");
            Outlook.Explorer explorer = host.Outlook.ActiveExplorer();
            string predicted = null;
            // The second picker is cancelled after its quick-search text is read, so the reply
            // stays in the Inbox and only the suggestion is checked.
            Dialogs.Answer<frmSelectFolder>(form => { predicted = Dialogs.Get<TextBox>(form, "txtQuickSearch").Text; Dialogs.Click(form, "btnCancel"); });
            // The selection is cleared first; otherwise the already-filed mail would still be
            // selected together with the reply.
            explorer.ClearSelection();
            explorer.AddToSelection(reply);
            host.Addin.On_Explorer_Ribbon_Tuckaway_Button(null);
            Assert.Equal("Projects", predicted);
            Assert.Same(host.Inbox, reply.Parent);
        }

        /// <summary>
        /// With chkAllThread, mail with the same subject in the Inbox and Sent Items moves with the
        /// selected mail, while the reply in Archive stays put. With AllEmailFromSender, every
        /// Inbox mail from that sender moves, and the Archive item is again left where it was.
        /// </summary>
        [Fact]
        public void MoveTakesTheThreadFromOtherFoldersOrTheSendersMail()
        {
            host = new Host().Start();
            Outlook.MailItem first = Host.Mail(host.Inbox, "Budget", "Ann");
            Outlook.MailItem archived = Host.Mail(host.Archive, "RE: Budget", "Bob");
            Outlook.MailItem sent = Host.Mail(host.SentItems, "Budget", "Ann");
            Outlook.MailItem fromBob = Host.Mail(host.Inbox, "Lunch", "Bob");
            Outlook.MailItem alsoFromBob = Host.Mail(host.Inbox, "Tickets", "Bob");
            host.Outlook.ActiveExplorer().AddToSelection(first);
            Dialogs.Answer(Host.Pick("proj", "chkAllThread"));
            host.Addin.On_Explorer_Ribbon_Tuckaway_Button(null);
            Assert.Same(host.Projects, first.Parent);
            Assert.Same(host.Projects, sent.Parent);
            Assert.Same(host.Archive, archived.Parent);

            host.Outlook.ActiveExplorer().ClearSelection();
            host.Outlook.ActiveExplorer().AddToSelection(fromBob);
            Dialogs.Answer(Host.Pick("inv", "AllEmailFromSender"));
            host.Addin.On_Explorer_Ribbon_Tuckaway_Button(null);
            Assert.Same(host.Invoices, fromBob.Parent);
            Assert.Same(host.Invoices, alsoFromBob.Parent);
            Assert.Same(host.Archive, archived.Parent);
        }

        /// <summary>
        /// Settings are changed in the dialog and confirmed with OK. They are then read back
        /// through a new AppGeneralOperations, so the assertions check what reached the registry
        /// rather than the in-memory options.
        /// </summary>
        [Fact]
        public void SettingsButtonSavesPromptAndDefaultFolderInTheRegistry()
        {
            host = new Host().Start();
            Dialogs.Answer<frmSettings>(form =>
            {
                Dialogs.Get<CheckBox>(form, "chkPromptOnSending").Checked = false;
                // The picker answer is registered inside the settings handler because
                // btnDefaultFolder opens the picker while the settings dialog is still modal.
                Dialogs.Answer(Host.Pick("inv"));
                Dialogs.Click(form, "btnDefaultFolder");
                Assert.Equal("Invoices", Dialogs.Get<TextBox>(form, "txtDefaultFolder").Text);
                Dialogs.Click(form, "btnOK");
            });
            host.Addin.On_Explorer_Ribbon_Setting_Button(null);

            AppPluginOptions saved = new AppGeneralOperations().GetSettingsFromRegistry();
            Assert.False(saved.PromptOnSending);
            Assert.Equal(host.Invoices.EntryID, saved.DefaultFolderEntryID);
            Assert.Equal(host.Invoices.StoreID, saved.DefaultFolderStoreID);
        }

        /// <summary>
        /// After Start, prompting on send is on, so sending a draft opens the picker and the sent
        /// item ends up in the chosen folder.
        /// </summary>
        [Fact]
        public void SendingAsksForTheFolderOfTheSentCopy()
        {
            host = new Host().Start();
            Outlook.MailItem mail = Host.Mail(host.Drafts, "Offer", null, "Carl");
            Dialogs.Answer(Host.Pick("proj"));
            mail.Send();
            Assert.True(mail.Sent);
            Assert.Same(host.Projects, mail.Parent);
        }

        /// <summary>
        /// With prompting off, the sent copy goes to the default folder named by both IDs. Once
        /// AutoFile is also on, the default folder is not used and Outlook's Sent Items keeps the
        /// copy.
        /// </summary>
        [Fact]
        public void SendingWithoutPromptFilesInTheDefaultFolderOrLeavesItToOutlook()
        {
            host = new Host().Start();
            Host.Options.PromptOnSending = false;
            Host.Options.DefaultFolderEntryID = host.Invoices.EntryID;
            Host.Options.DefaultFolderStoreID = host.Invoices.StoreID;
            Outlook.MailItem mail = Host.Mail(host.Drafts, "Offer", null, "Carl");
            mail.Send();
            Assert.Same(host.Invoices, mail.Parent);

            Host.Options.AutoFile = true;
            Outlook.MailItem other = Host.Mail(host.Drafts, "Offer", null, "Carl");
            other.Send();
            Assert.Same(host.SentItems, other.Parent);
        }

        /// <summary>
        /// The compose button sets SaveSentMessageFolder and the ribbon edit box text before
        /// sending. Because a folder is already chosen, Send must not open the picker again.
        /// </summary>
        [Fact]
        public void ComposeButtonSetsTheSentCopyFolderAndSendingAsksNoMore()
        {
            host = new Host().Start();
            Outlook.MailItem mail = Host.Mail(host.Drafts, "Quote", null, "Dan");
            host.Outlook.Inspectors.Add(mail);
            Dialogs.Answer(Host.Pick("inv"));
            host.Addin.On_Inspector_Ribbon_TuckAwayComposeButton_Clicked(null);
            Assert.Same(host.Invoices, mail.SaveSentMessageFolder);
            Assert.Equal("Invoices", host.Addin.On_Inspector_Ribbon_EditBox_Event_GetText(null));

            bool asked = false;
            // The handler only records whether the picker opened; it cancels so that an unexpected
            // prompt cannot leave the test waiting on a modal dialog.
            Dialogs.Answer<frmSelectFolder>(form => { asked = true; Dialogs.Click(form, "btnCancel"); });
            mail.Send();
            Assert.False(asked);
            Assert.Same(host.Invoices, mail.Parent);
        }

        /// <summary>
        /// The read-inspector button acts on the mail shown in the inspector that was just added,
        /// not on the explorer selection.
        /// </summary>
        [Fact]
        public void ReadButtonMovesTheOpenedMail()
        {
            host = new Host().Start();
            Outlook.MailItem mail = Host.Mail(host.Inbox, "Minutes", "Eve");
            host.Outlook.Inspectors.Add(mail);
            Dialogs.Answer(Host.Pick("proj"));
            host.Addin.On_Inspector_Ribbon_TuckAwayReadButton_Clicked(null);
            Assert.Same(host.Projects, mail.Parent);
        }

        /// <summary>
        /// With a host version string starting at 11, the add-in provides "TuckAway" command bars,
        /// and each button must run the same handler as its ribbon counterpart. The explorer bar's
        /// buttons are told apart by caption.
        /// </summary>
        [Fact]
        public void Outlook2003ToolbarsRunTheHandlers()
        {
            host = new Host("11.0.8169").Start();
            var explorerButtons = host.Outlook.ActiveExplorer().CommandBars["TuckAway"].Controls.Cast<Office.CommandBarButton>().ToArray();
            Outlook.MailItem received = Host.Mail(host.Inbox, "Budget", "Ann");
            host.Outlook.ActiveExplorer().AddToSelection(received);
            Dialogs.Answer(Host.Pick("proj"));
            explorerButtons.Single(b => b.Caption == "TuckAway").Execute();
            Assert.Same(host.Projects, received.Parent);
            bool settingsOpened = false;
            Dialogs.Answer<frmSettings>(form => { settingsOpened = true; Dialogs.Click(form, "btnCancel"); });
            explorerButtons.Single(b => b.Caption == "Settings").Execute();
            Assert.True(settingsOpened);

            Outlook.MailItem mail = Host.Mail(host.Drafts, "Quote", null, "Dan");
            Outlook.Inspector inspector = host.Outlook.Inspectors.Add(mail);
            Office.CommandBar bar = inspector.CommandBars["TuckAway"];
            Dialogs.Answer(Host.Pick("inv"));
            // The inspector bar has a single button. The edit control found by tag "TextBoxEvent"
            // (visible, non-recursive search) shows the chosen folder name, as the ribbon edit box
            // does.
            bar.Controls.OfType<Office.CommandBarButton>().Single().Execute();
            Assert.Same(host.Invoices, mail.SaveSentMessageFolder);
            Assert.Equal("Invoices", ((Office.CommandBarComboBox)bar.FindControl(Office.MsoControlType.msoControlEdit, Type.Missing, "TextBoxEvent", true, false)).Text);
        }

        /// <summary>
        /// History records the quoted subject as filed in Projects. Losing focus on the subject of
        /// a reply draft must find that entry despite the "RE: " prefix and the quote characters,
        /// then set SaveSentMessageFolder and the edit box text.
        /// </summary>
        [Fact]
        public void WritingAMailWithAFiledSubjectPredictsItsFolder()
        {
            host = new Host().Start();
            XMLStorage.StoreHistory(Host.Mail(host.Inbox, "Budget \"Q3\"", "Ann"), host.Projects, "Budget \"Q3\"");
            Outlook.MailItem mail = Host.Mail(host.Drafts, "RE: Budget \"Q3\"", null, "Zed");
            host.Outlook.Inspectors.Add(mail);
            host.Addin.OnEvent(Helpers.ControlType.Subject, Helpers.EventType.LostFocus, mail.Subject);
            Assert.Same(host.Projects, mail.SaveSentMessageFolder);
            Assert.Equal("Projects", host.Addin.On_Inspector_Ribbon_EditBox_Event_GetText(null));
        }

        /// <summary>
        /// In the folder dialog, typing "inv" completes to Invoices, which stays selected. The
        /// create dialog opened from there rejects an empty name by staying open, then creates the
        /// typed name under Invoices and selects the new node.
        /// </summary>
        [Fact]
        public void FolderDialogCompletesTypedNamesAndCreatesFolders()
        {
            host = new Host().Start();
            frmSelectFolder dialog = new frmSelectFolder();
            // InitializeForm must succeed before ShowDialog; the assertion stops the test early if
            // the folder data could not be loaded.
            Assert.True(dialog.InitializeForm(true, true));
            string completed = null, selected = null, session = null;
            bool emptyNameKeptOpen = false;
            Dialogs.Answer<frmSelectFolder>(form =>
            {
                Dialogs.Type(form, "inv");
                completed = Dialogs.Get<TextBox>(form, "txtQuickSearch").Text;
                Dialogs.Answer<frmCreateFolder>(create =>
                {
                    // Visible is read straight after clicking OK with no name entered, so the
                    // create dialog must still be showing at that point.
                    Dialogs.Click(create, "btnOK");
                    emptyNameKeptOpen = create.Visible;
                    Dialogs.Get<TextBox>(create, "folderName").Text = "2026";
                    Dialogs.Click(create, "btnOK");
                });
                Dialogs.Click(form, "btn_CreateFld");
                TreeNode node = Dialogs.Get<TreeView>(form, "lstEmailFolders").SelectedNode;
                selected = node.Parent.Text + "\\" + node.Text;
                // The new node carries the session id from Host.Options, which the assertions
                // below compare.
                session = ((OutlookFolderTreeNode)node).SessionID;
                Dialogs.Click(form, "btnOK");
            });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("Invoices", completed);
            Assert.True(emptyNameKeptOpen);
            Assert.Equal("Invoices\\2026", selected);
            Assert.Equal(Host.Options.sessionID, session);
            Assert.Equal("2026", dialog.SelectedFolder.Name);
            Assert.Equal(host.Invoices.FolderPath + "\\2026", dialog.SelectedFolder.FolderPath);
        }

        /// <summary>
        /// A post folder and a folder with no item type are added before Start. The refresh started
        /// by OnStartupComplete must list mail folders only, and the post folder appears once
        /// DisplayPF is set.
        /// </summary>
        [Fact]
        public void FolderRefreshKeepsMailFoldersAndPostFoldersOnlyWhenShown()
        {
            host = new Host();
            host.Store.Folders.Add("Notes", Outlook.OlItemType.olPostItem);
            host.Store.Folders.Add("Sync Issues", Type.Missing);
            host.Start();
            Array custom = new object[0];
            try
            {
                host.Addin.OnStartupComplete(ref custom);
                Func<Node, IEnumerable<string>> names = null;
                // The lambda is declared as null first so that it can call itself. It lists a
                // node's name followed by its children depth-first, which is why the expected
                // array reads root, store, then each folder in tree order.
                names = node => new[] { node.Data.Name }.Concat(node.Children.SelectMany(names));
                // The refresh runs on the add-in's thread, so not while that thread does not pump.
                Node started = Host.Options.FolderRootNode;
                // For three seconds without message pumping, FolderRootNode must remain the same
                // object; only WaitForTree's DoEvents lets the refresh replace it.
                Thread.Sleep(3000);
                Assert.Same(started, Host.Options.FolderRootNode);
                Node first = WaitForTree(started);
                Assert.Equal(new[] { "Root", "Personal Folders", "Inbox", "Projects", "Invoices", "Sent Items", "Drafts", "Archive" }, names(first));

                Host.Options.DisplayPF = true;
                Assert.Contains("Notes", names(WaitForTree(first)));
            }
            finally
            {
                // Ends the refresh thread, which stops at its first error.
                host.Set("OLfolders", null);
            }
        }

        /// <summary>
        /// Pumps Windows messages in 50 ms steps, at most 200 times (about 10 seconds), until
        /// FolderRootNode is a different object from previous. It compares by reference, so a
        /// rebuilt tree counts even if its content is equal, and it fails if no rebuild happened.
        /// </summary>
        private static Node WaitForTree(Node previous)
        {
            for (int i = 0; i < 200 && Host.Options.FolderRootNode == previous; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.NotSame(previous, Host.Options.FolderRootNode);
            return Host.Options.FolderRootNode;
        }

        [Fact]
        public void ShutdownWritesTheHistoryAndSavesSettingsAndRemovesTheToolbar()
        {
            host = new Host("11.0").Start();
            XMLStorage.StoreHistory(Host.Mail(host.Inbox, "Budget", "Ann"), host.Projects, "Budget");
            Assert.True(new frmSelectFolder().InitializeForm(true, true));
            Array custom = new object[0];
            host.Addin.OnBeginShutdown(ref custom);

            XmlDocument history = new XmlDocument();
            history.Load(Host.HistoryFile);
            var counts = history.SelectNodes("/root/value1/value").Cast<XmlElement>()
                .ToDictionary(v => XMLStorage.Obfuscate(v.GetAttribute("value2"), 1), v => v.GetAttribute("value3"));
            Assert.Equal("1", counts[host.Projects.EntryID]);
            foreach (Outlook.MAPIFolder folder in new[] { host.Inbox, host.Invoices, host.SentItems, host.Drafts, host.Archive })
                Assert.Equal("0", counts[folder.EntryID]);

            Assert.NotNull(host.Outlook.ActiveExplorer().CommandBars["TuckAway"]);
            // OnDisconnection with host shutdown removes the explorer command bar and saves the
            // folder list, which must include the Projects node, under the add-in's registry key.
            host.Addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Assert.Null(host.Outlook.ActiveExplorer().CommandBars["TuckAway"]);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Selbeno\TuckAway"))
                Assert.Contains("Text=\"Projects\"", (string)key.GetValue("Folder List"));
        }

        /// <summary>
        /// Clicking btnYes makes ShowMessage return true, and btnNo makes it return false.
        /// </summary>
        [Fact]
        public void MessagesReturnTheButtonAndErrorsShowTheirDetails()
        {
            foreach (string button in new[] { "btnYes", "btnNo" })
            {
                Dialogs.Answer<GeneralMessage>(form => Dialogs.Click(form, button));
                bool ok = AppCurrentContext.GetInstance().ShowMessage(new AppGeneralCustomMessage("Title", "Go on?", 3, true, true, true, true));
                Assert.Equal(button == "btnYes", ok);
            }

            // HandleError shows the error text in lblMessage and its details in txtDetails once
            // btnDetails makes them visible. Afterwards the error is reset to number 0 and empty
            // text.
            AppError error = new AppError("Cannot store history", "disk full");
            string shown = null, details = null;
            Dialogs.Answer<GeneralMessage>(form =>
            {
                shown = Dialogs.Get<Label>(form, "lblMessage").Text;
                Dialogs.Click(form, "btnDetails");
                TextBox box = Dialogs.Get<TextBox>(form, "txtDetails");
                details = box.Visible ? box.Text : null;
                Dialogs.Click(form, "btnYes");
            });
            error.HandleError();
            Assert.Equal("Cannot store history", shown);
            Assert.Equal("disk full", details);
            Assert.Equal(0, error.ErrorNumber);
            Assert.Equal("", error.Text);
        }

        /// <summary>
        /// Logging is switched on in the registry before Start so the setting is in force when the
        /// add-in starts. The old log file is deleted first so only this run's line can match, and
        /// the file is read only after unLoadMeasurementsFile has been called.
        /// </summary>
        [Fact]
        public void LoggingWritesLinesToTheLogFile()
        {
            host = new Host();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Selbeno\TuckAway"))
                key.SetValue("Logging", "True");
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Celiosoft\log.txt";
            File.Delete(file);
            host.Start();
            AppCurrentContext.GetInstance().log("line from the test");
            AppCurrentContext.GetInstance().unLoadMeasurementsFile();
            Assert.Contains("line from the test", File.ReadAllText(file));
        }
    }
}
