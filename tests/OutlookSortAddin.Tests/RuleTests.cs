using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookSortAddin.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : AddinTest
    {
        /// <summary>
        /// Returns the captions of one level of nodes in display order; child nodes are not
        /// included.
        /// </summary>
        private static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>Opens the folder dialog, acts in it, and cancels it.</summary>
        private static void InDialog(Action<frmSelectFolder, TreeView> act)
        {
            frmSelectFolder dialog = new frmSelectFolder();
            Assert.True(dialog.InitializeForm(true, true));
            // The handler always cancels after acting, so the dialog result is ignored and only
            // what the action read or changed inside the dialog counts.
            Dialogs.Answer<frmSelectFolder>(form => { act(form, Dialogs.Get<TreeView>(form, "lstEmailFolders")); Dialogs.Click(form, "btnCancel"); });
            dialog.ShowDialog();
        }

        /// <summary>
        /// Stores keep their session order while the folders inside each store are sorted by name.
        /// With a folder of the second store selected, btnMoveUp puts that store first. The new
        /// order only shows after it has been saved and reloaded.
        /// </summary>
        [Fact]
        public void FolderTreeSortsSubfoldersAndKeepsTheStoreOrderSetWithTheMoveButtons()
        {
            host = new Host();
            host.Outlook.Session.Folders.Add("Backup", Outlook.OlItemType.olMailItem).Folders.Add("Old", Type.Missing);
            host.Start();
            string[] stores = null, storeFolders = null, inboxFolders = null;
            InDialog((form, tree) =>
            {
                stores = Texts(tree.Nodes);
                storeFolders = Texts(tree.Nodes[0].Nodes);
                // Index 2 is Inbox in the sorted list (Archive, Drafts, Inbox, Sent Items).
                inboxFolders = Texts(tree.Nodes[0].Nodes[2].Nodes);
                tree.SelectedNode = tree.Nodes[1].Nodes[0];
                Dialogs.Click(form, "btnMoveUp");
            });
            Assert.Equal(new[] { "Personal Folders", "Backup" }, stores);
            Assert.Equal(new[] { "Archive", "Drafts", "Inbox", "Sent Items" }, storeFolders);
            Assert.Equal(new[] { "Invoices", "Projects" }, inboxFolders);

            // Saved with the settings and read back, as at the next start.
            Assert.True(new AppGeneralOperations().SaveSettingsToRegistry());
            // Init reloads the saved settings, and the private RefreshOutlookData rebuilds the
            // folder data from them, so the second dialog shows the order stored in the registry.
            Assert.True(AppCurrentContext.GetInstance().Init());
            host.Call("RefreshOutlookData");
            InDialog((form, tree) => stores = Texts(tree.Nodes));
            Assert.Equal(new[] { "Backup", "Personal Folders" }, stores);
        }

        /// <summary>
        /// "P" selects the first node starting with P. Each further "Pp" moves to the next such
        /// node and wraps around: Personal Folders, Projects, then back to Personal Folders.
        /// </summary>
        [Fact]
        public void QuickSearchCyclesThroughTheFoldersOfTheFirstLetter()
        {
            host = new Host().Start();
            var seen = new System.Collections.Generic.List<string>();
            InDialog((form, tree) =>
            {
                foreach (string typed in new[] { "P", "Pp", "Pp" })
                {
                    Dialogs.Type(form, typed);
                    seen.Add(tree.SelectedNode.Text);
                }
            });
            Assert.Equal(new[] { "Personal Folders", "Projects", "Personal Folders" }, seen);
        }

        [Fact]
        public void CreateFolderDialogPutsTheCaretInTheName()
        {
            host = new Host().Start();
            string active = null;
            // The name box must be the active control as soon as the create dialog is shown.
            Dialogs.Answer<frmCreateFolder>(form => { active = form.ActiveControl.Name; Dialogs.Click(form, "btnCancel"); });
            new frmCreateFolder(host.Inbox).ShowDialog();
            Assert.Equal("folderName", active);
        }

        /// <summary>
        /// Each StoreHistory for the same folder raises its count, so Projects reaches "2" and
        /// Invoices "1". findNodeByAttr matches the mode 0 form of the id, while setFavoriteFolder
        /// keeps the plain id of the highest count.
        /// </summary>
        [Fact]
        public void HistoryCountsEachFilingAndTheFavouriteHasTheMost()
        {
            host = new Host().Start();
            Outlook.MailItem mail = Host.Mail(host.Inbox, "Budget", "Ann");
            XMLStorage.StoreHistory(mail, host.Invoices, "Budget");
            XMLStorage.StoreHistory(mail, host.Projects, "Budget");
            XMLStorage.StoreHistory(mail, host.Projects, "Budget");
            Assert.Equal("2", XMLStorage.findNodeByAttr("folder", XMLStorage.Obfuscate(host.Projects.EntryID, 0)).Attributes["value3"].Value);
            XMLStorage.setFavoriteFolder();
            Assert.Equal(host.Projects.EntryID, Connect.favoriteFolder.Attributes[1].Value);
        }

        /// <summary>
        /// A subject match wins over a recipient match ("RE: Alpha" to the Invoices recipient gives
        /// Projects). A recipient match comes next (an unknown subject to the Projects recipient).
        /// Then comes the default folder. With an empty default, the favourite is used: Invoices,
        /// two filings against one.
        /// </summary>
        [Fact]
        public void PredictionTriesSubjectThenRecipientThenDefaultThenFavourite()
        {
            host = new Host().Start();
            XMLStorage.StoreHistory(Host.Mail(host.Inbox, "Alpha", null, "Xena"), host.Projects, "Alpha");
            XMLStorage.StoreHistory(Host.Mail(host.Inbox, "Beta", null, "Yuri"), host.Invoices, "Beta");
            XMLStorage.StoreHistory(Host.Mail(host.Inbox, "Beta", null, "Yuri"), host.Invoices, "Beta");
            XMLStorage.setFavoriteFolder();
            Func<string, string, string> predict = (subject, to) =>
            {
                // setPredictedFolder is private and reached through host.Call; GetPredictedFolder
                // then returns the folder it chose.
                host.Call("setPredictedFolder", Host.Mail(host.Drafts, subject, null, to));
                return Connect.GetPredictedFolder().Name;
            };
            Assert.Equal("Projects", predict("RE: Alpha", "Yuri"));
            Assert.Equal("Projects", predict("Gamma", "Xena"));
            Host.Options.DefaultFolderEntryID = host.Archive.EntryID;
            Assert.Equal("Archive", predict("Gamma", "Nobody"));
            Host.Options.DefaultFolderEntryID = "";
            Assert.Equal("Invoices", predict("Gamma", "Nobody"));
        }

        /// <summary>
        /// In mode 0 the first character rises by 22 and the second by 23, and mode 1 undoes this.
        /// Empty input gives null, not an empty string.
        /// </summary>
        [Fact]
        public void ObfuscateRoundTripsAndGivesNullForEmptyText()
        {
            string shifted = XMLStorage.Obfuscate("ab", 0);
            Assert.Equal(new string(new[] { (char)('a' + 22), (char)('b' + 23) }), shifted);
            Assert.Equal("ab", XMLStorage.Obfuscate(shifted, 1));
            Assert.Null(XMLStorage.Obfuscate("", 0));
        }

        /// <summary>
        /// "RE: " is checked before "FW: ", and each is stripped at most once. So "FW: RE: Plan"
        /// keeps its inner "RE: ". "Re:" and "Fw:" are stripped, but lower-case "re: " is left as
        /// it is.
        /// </summary>
        [Fact]
        public void SubjectPrefixesAreStrippedOnceEachInOrder()
        {
            Func<string, object> prepare = s => typeof(Connect).GetMethod("stringPrepare", Host.Any).Invoke(new Connect(), new object[] { s });
            Assert.Equal("Plan", prepare("RE: FW: Plan"));
            Assert.Equal("RE: Plan", prepare("FW: RE: Plan"));
            Assert.Equal("x", prepare("Re: Fw: x"));
            Assert.Equal("re: Plan", prepare("re: Plan"));
        }

        /// <summary>
        /// With the whole key deleted, GetSettingsFromRegistry returns null. A default folder value
        /// that yields no usable IDs leaves both IDs empty, the prompt flag is parsed from "False",
        /// and with no saved folder list the tree collection is empty.
        /// </summary>
        [Fact]
        public void SettingsFromAMissingKeyAreNullAndAMalformedDefaultFolderIsIgnored()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Selbeno", false);
            AppGeneralOperations genOps = new AppGeneralOperations();
            Assert.Null(genOps.GetSettingsFromRegistry());
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Selbeno\TuckAway", true))
            {
                key.SetValue("Default Folder", "A|B|C");
                key.SetValue("Prompt User On Sending", "False");
            }
            AppPluginOptions options = genOps.GetSettingsFromRegistry();
            Assert.Equal("", options.DefaultFolderEntryID);
            Assert.Equal("", options.DefaultFolderStoreID);
            Assert.False(options.PromptOnSending);
            Assert.Empty(options.FoldersTreeCollection);
        }

        /// <summary>
        /// Without a licence the version is empty and the licence is neither trial nor valid.
        /// IsTrialExpired throws exactly System.Exception, because Assert.Throws does not accept
        /// derived types.
        /// </summary>
        [Fact]
        public void WithNoLicenceTheVersionIsEmptyAndTheTrialCheckThrows()
        {
            Assert.Equal("", Connect.GetProductVersion());
            Assert.False(Connect.IsTrialLicense());
            Assert.Throws<Exception>(() => Connect.IsTrialExpired());
            Assert.False((bool)typeof(Connect).GetMethod("IsValidLicense", Host.Any).Invoke(new Connect(), null));
        }

        [Fact]
        public void MessageButtonsFollowTheMessageAndABrokenMessageReportsItsError()
        {
            GeneralMessage form = new GeneralMessage();
            // CreateControl creates the form's handle before InitializeForm sets up the buttons.
            form.CreateControl();
            Assert.True(form.InitializeForm(new AppGeneralCustomMessage("", "Delete?", 3, false, true, false, false)));
            // An empty title falls back to "TuckAway". With these arguments, btnNo is hidden yet
            // remains the AcceptButton, and btnDetails is hidden.
            Assert.Equal("TuckAway", form.Text);
            Assert.Equal("Yes", Dialogs.Get<Button>(form, "btnYes").Text);
            Assert.False(Dialogs.Get<Button>(form, "btnNo").Visible);
            Assert.Same(Dialogs.Get<Button>(form, "btnNo"), form.AcceptButton);
            Assert.False(Dialogs.Get<Button>(form, "btnDetails").Visible);

            // A null message makes InitializeForm return false and record a nonzero error number
            // on form.Error.
            Assert.False(form.InitializeForm(null));
            Assert.NotEqual(0, form.Error.ErrorNumber);
        }

        /// <summary>
        /// Cancelling the settings dialog must change neither the in-memory options nor the
        /// registry value.
        /// </summary>
        [Fact]
        public void SettingsCancelledLeaveTheSettingsAsTheyWere()
        {
            host = new Host().Start();
            Dialogs.Answer<frmSettings>(form =>
            {
                Dialogs.Get<CheckBox>(form, "chkPromptOnSending").Checked = false;
                Dialogs.Click(form, "btnCancel");
            });
            host.Addin.On_Explorer_Ribbon_Setting_Button(null);
            Assert.True(Host.Options.PromptOnSending);
            Assert.True(new AppGeneralOperations().GetSettingsFromRegistry().PromptOnSending);
        }

        /// <summary>
        /// Sending with chkAllThread moves received mail with the same thread from the Inbox and
        /// from a folder in another store. Another draft with the same subject stays in Drafts.
        /// </summary>
        [Fact]
        public void SendingWithTheThreadMovesItsSentAndReceivedMailButNotDrafts()
        {
            host = new Host().Start();
            Outlook.MailItem received = Host.Mail(host.Inbox, "Budget", "Ann");
            Outlook.MailItem draft = Host.Mail(host.Drafts, "RE: Budget", null, "Ann");
            Outlook.MailItem mail = Host.Mail(host.Drafts, "RE: Budget", null, "Ann");
            Outlook.MAPIFolder other = host.Outlook.Session.Folders.Add("Mailbox", Outlook.OlItemType.olMailItem);
            Outlook.MailItem elsewhere = Host.Mail(other.Folders.Add("Projects", Type.Missing), "Budget", "Bob");
            Dialogs.Answer(Host.Pick("proj", "chkAllThread"));
            mail.Send();
            Assert.Same(host.Projects, mail.Parent);
            Assert.Same(host.Projects, received.Parent);
            Assert.Same(host.Projects, elsewhere.Parent);
            Assert.Same(host.Drafts, draft.Parent);
        }

        /// <summary>
        /// With prompting off, the mail is sent without the picker. The inspector bar button then
        /// files the sent copy to the folder picked afterwards.
        /// </summary>
        [Fact]
        public void InspectorToolbarMovesASentMail()
        {
            host = new Host("11.0").Start();
            Outlook.MailItem mail = Host.Mail(host.Drafts, "Offer", null, "Carl");
            Host.Options.PromptOnSending = false;
            mail.Send();
            Outlook.Inspector inspector = host.Outlook.Inspectors.Add(mail);
            Dialogs.Answer(Host.Pick("proj"));
            inspector.CommandBars["TuckAway"].Controls.OfType<Microsoft.Office.Core.CommandBarButton>().Single().Execute();
            Assert.Same(host.Projects, mail.Parent);
        }

        /// <summary>
        /// Closing the explorer writes the history with one entry for each of the six mail folders.
        /// After that, sending no longer opens the picker even though prompting is on.
        /// </summary>
        [Fact]
        public void ClosingTheExplorerSavesTheHistoryAndStopsPrompting()
        {
            host = new Host().Start();
            host.Outlook.ActiveExplorer().Close();
            System.Xml.XmlDocument history = new System.Xml.XmlDocument();
            history.Load(Host.HistoryFile);
            Assert.Equal(6, history.SelectNodes("/root/value1/value").Count);
            bool asked = false;
            Dialogs.Answer<frmSelectFolder>(form => { asked = true; Dialogs.Click(form, "btnCancel"); });
            Host.Mail(host.Drafts, "Offer", null, "Carl").Send();
            Assert.False(asked);
        }
    }
}
