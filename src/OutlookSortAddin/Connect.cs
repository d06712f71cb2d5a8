/*
 * Connects an Outlook COM add-in, checks its license and lets the user choose a folder for mail.
 * On connection it stores the Outlook application in AppCurrentContext, loads or saves registry
 * settings, writes a trial license file if none exists, runs the license loop, and only then calls
 * InitializeAddIn and AddControlsToExplorer. Explorer buttons, inspector buttons and the ItemSend
 * handler each call setPredictedFolder, which fills the static predFolderID, then show
 * frmSelectFolder and record the choice through XMLStorage.StoreHistory. Unsent mail is redirected
 * with SaveSentMessageFolder and existing mail is moved with Move. A timer subclasses the
 * inspector's To, Subject and Send windows, whose edits reach OnEvent, and a background thread
 * rebuilds the folder tree every few seconds through a hidden form. Shutdown and disconnection
 * flush storage, delete the command bars and release COM objects and subclassed handles.
 */
namespace OutlookSortAddin
{
    using System;
    using System.Threading;
    using System.Resources;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Extensibility;
    using Microsoft.Win32;
    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Addin = Microsoft.Office.Core.COMAddIn;
    using System.Windows.Forms;
    using OutlookSortAddin.Office2007;
    using OutlookSortAddin.Properties;
    using Infralution.Licensing;
    using Helpers;
    using System.Xml;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    ///   The object for implementing an Add-in.
    ///   You must implement the IDTExtensibility2 interface for your class to interact 
    ///   with Microsoft.Office.Core
    /// </summary>
    [GuidAttribute("55BF5656-5510-42A7-BC05-797D9BE3FFD3"), ProgId("outlooksortaddin.Connect")]
    public partial class Connect : Object, Extensibility.IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Set once in OnConnection through an 'as' cast of the host object, so it is null when the
        /// host is not an Outlook application; the version helpers check for that, but the button
        /// and event handlers use it directly.
        /// </summary>
        private Outlook.Application _Application;
        private Outlook.Explorer _Explorer;
        /// <summary>
        /// While this flag is false, GetCustomUI returns null and so supplies no ribbon XML for any
        /// ribbon ID.
        /// </summary>
        private bool licensed;
        /// <summary>
        /// Hidden form whose window handle belongs to the add-in's thread; the background data
        /// thread calls Invoke on it so that RefreshOutlookData runs on that thread.
        /// </summary>
        private Form form;
        /// <summary>
        /// Delegate for RefreshOutlookData, created once and passed to form.Invoke on every pass of
        /// the data thread.
        /// </summary>
        private MethodInvoker func;
        /// <summary>
        /// Top-level Session.Folders collection captured when startup completes; it is passed to
        /// the data thread and on to FolderTreeFactory on every refresh.
        /// </summary>
        private Outlook.Folders OLfolders;
        /// <summary>
        /// Inspectors collection released with FinalReleaseComObject during cleanup and then set to
        /// null, so a second cleanup skips it.
        /// </summary>
        private Outlook.Inspectors _objInspectors;
        /// <summary>
        /// Ribbon object stored by Ribbon_OnLoad; calling Invalidate on it makes the ribbon ask
        /// again for control values such as the edit box text from
        /// On_Inspector_Ribbon_EditBox_Event_GetText.
        /// </summary>
        private IRibbonUI _objRibbonUI;
        /// <summary>
        /// Holds InspectorObjects structs; the cleanup loops release each struct's three COM
        /// members and then clear the list.
        /// </summary>
        private ArrayList _arrInspectorObjects;
        /// <summary>
        /// License decrypted from the license file or entered in the license dialog; every static
        /// license helper reads it, and null means that no license is loaded.
        /// </summary>
        private static EncryptedLicense _license;
        /// <summary>
        /// Shared ItemSend handler that OnBeginShutdown and onClose detach from the application's
        /// ItemSend event.
        /// </summary>
        public static Outlook.ApplicationEvents_11_ItemSendEventHandler itemSendEventHandler;
        private Office.CommandBar _addinCommandBar;
        private Office.CommandBarButton btnMoveEmail;
        private Office.CommandBarButton btnSettings;
        private object applicationObject;
        /// <summary>
        /// Holds SubclassedWindows structs; because a struct is a value type,
        /// UnsubclassActiveEditor must write its changed copy back by index for the change to stay.
        /// </summary>
        private ArrayList _arrCustomWindows;
        /// <summary>
        /// Timer whose ticks run OnTimer; each tick stops it, and it restarts only while
        /// subclassing keeps failing.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Numeric Outlook version compared with 2002, 2003, 2007 and 2010 to choose between
        /// updating ribbon controls and updating command-bar controls; this is separate from the
        /// string checks in GetOutlookMajorVersion.
        /// </summary>
        private int _nOutlookVersion;
        /// <summary>
        /// Counts OnTimer passes that subclassed no new windows; 10 stops the retries, and a
        /// success sets it straight to 10.
        /// </summary>
        private int _nTimerIteration;
        /// <summary>
        /// When false, GetCustomUI supplies no ribbon XML for the mail compose window.
        /// </summary>
        private bool integrateWithMessageWindow = true;
        private object myMissing = Missing.Value;
        /// <summary>
        /// Name of the folder last chosen or predicted for the item being composed; it is returned
        /// to the ribbon edit box and written into the command-bar text box, and stays empty until
        /// the first choice.
        /// </summary>
        private string _strEvent = "";

        /// <summary>
        /// XML node whose second attribute is read as a folder EntryID; setPredictedFolder uses it
        /// as the last fallback and checks that the folder still resolves.
        /// </summary>
        public static XmlNode favoriteFolder = null;
        /// <summary>
        /// EntryID produced by setPredictedFolder and read by GetPredictedFolder; each prediction
        /// clears it first, so it never carries over a result from an earlier item.
        /// </summary>
        private static string predFolderID = null;
        /// <summary>
        /// Shared error slot that holds the latest failure; crossVersionMoveMailButton reads the
        /// value GetSelectedEmails left here, and OnConnection reads it after InitializeAddIn.
        /// </summary>
        public static AppError error = null;

        #region License
        /// <summary>
        /// Groups the COM objects tied to one inspector window: the inspector, its button and its
        /// edit box. The cleanup code releases all three with FinalReleaseComObject.
        /// </summary>
        public struct InspectorObjects
        {
            public Outlook.Inspector objInspector;
            public Office.CommandBarButton objInspectorButton;
            public Office.CommandBarComboBox objInspectorEditBoxEvent;
        };

        /// <summary>
        /// Links one inspector window handle to the CustomWnd wrappers on its To, Subject and Send
        /// child windows. Any wrapper stays null when its handle was not found. A zero
        /// hInspectorWnd marks the entry as inactive, so SubclassWindows no longer matches it and
        /// may subclass that inspector again.
        /// </summary>
        public struct SubclassedWindows
        {
            public IntPtr hInspectorWnd;
            public CustomWnd wndTo;
            public CustomWnd wndSubject;
            public CustomWnd wndSend;
            public bool _bRaiseEvents;
        };

        /// <summary>
        /// Used as the caption of every license message box and also as the name under which the
        /// add-in's command bar is found and deleted.
        /// </summary>
        private const string _messageTitle = "TuckAway";
        private const string _trialExpiredMessage = "Your trial period is expired. You won't be able to use TuckAway until you enter a valid activation code.";
        private const string _activationMessage = "You won't be able to use TuckAway until you enter a valid activation code.";
        private const string _activatedLiteMessage = "Thank you! TuckAway Home was successfully activated.";
        private const string _activatedProMessage = "Thank you! TuckAway Pro was successfully activated.";
        private const string _unlicensedUse = "The Home version does not support Microsoft Exchange Server, please upgrade to Pro version.";
        private const string _noLicenseEntered = "No license key was entered, TuckAway will not start.";

        /// <summary>
        /// XML handed unchanged to EncryptedLicenseProvider.GetLicense to load and check licenses;
        /// its key and signature values must not be edited.
        /// </summary>
        private const string LICENSE_PARAMETERS =
                "<EncryptedLicenseParameters>\r\n" +
                "	  <ProductName>OutlookSort</ProductName>\r\n" +
                "	  <RSAKeyValue>\r\n" +
                "	    <Modulus>kGQga2Epb01mNP7R/vZAW8gbb/hX9/OgtFi7x5QKIxudFjZe3VELCb1wrY+76menlq4rMfPpzqRyr+UZZLrx6FFqLESbPGwKxP7jqKiy/RNelB/V9u61JANAr9DhFNwcD6GzNMlHBKKTp2G2eu+qB8vrRRQVrlgrKSAeZWyApjc=</Modulus>\r\n" +
                "	    <Exponent>AQAB</Exponent>\r\n" +
                "	  </RSAKeyValue>\r\n" +
                "	  <DesignSignature>RDSoRMn+7ur+zDhiS04KwZG0pyGQ3X44hksywyVUcgbUdKBvHDFhQtl07/FGEzgcnhCXHIkvhRQ/HPht941F4Zcf70ktqshJnQdmBd/Xa+1E15O5jVm7GabthRgiCJP/heJwTBI+yaMJZXK4M4bE6Qe8BY9YCssoqIkWH43O7Fs=</DesignSignature>\r\n" +
                "	  <RuntimeSignature>Kvo6X/+VfxPqaKs4NwcR7iq5qC974ZfvbI6U9PZhjI2ndda/JarGxMPIWGFIVnj7EKeqMXqGyMdFQY5hjFPbA57krF2vxAEg28MoMXTZEwDSjA+9OqlVNDd1IsB9zFXi5XDO66rYyAyHz4kQC0Y1WDoolKEjYYYruMhLR+EC+FE=</RuntimeSignature>\r\n" +
                "	  <KeyStrength>8</KeyStrength>\r\n" +
                "	</EncryptedLicenseParameters>";

        /// <summary>
        /// License file under the common application data folder; InstallTrialLicense builds the
        /// same path on its own, so the two must stay in step.
        /// </summary>
        private static string _licenseFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TuckAway\\TuckAway.lic";

        /// <summary>
        /// Case-sensitive exact match on the product version prefix returned by GetProductVersion;
        /// an empty prefix from a missing license gives false.
        /// </summary>
        protected bool IsLiteLicense()
        {
            if (Connect.GetProductVersion() == "Lite")
                return true;

            return false;
        }

        protected bool IsProLicense()
        {
            if (Connect.GetProductVersion() == "Pro")
                return true;

            return false;
        }

        /// <summary>
        /// A license counts as valid when it is loaded, its version prefix is exactly Trial, Lite
        /// or Pro, and, unless it is a trial, a user name follows the semicolon. For example,
        /// ProductInfo "Pro;" yields an empty user name and is invalid, while "Pro;A B" is valid.
        /// </summary>
        protected bool IsValidLicense()
        {
            if (_license == null)
                return false;

            // For registered version ensure that the first name and last names are entered.
            if (!Connect.IsTrialLicense() && String.IsNullOrEmpty(GetUserName()))
                return false;

            // Get product version from product info field
            string prodInfo = Connect.GetProductVersion();

            if (prodInfo == "Trial" || prodInfo == "Lite" || prodInfo == "Pro")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Throws a plain Exception for a non-trial license, so callers test IsTrialLicense first.
        /// Any failure while reading the evaluation monitor counts as not expired. Expiry needs
        /// DaysInUse above 30, so day 30 is still allowed.
        /// </summary>
        public static bool IsTrialExpired()
        {
            if (!Connect.IsTrialLicense())
                throw new Exception();

            try
            {
                EvaluationDialog ed = new EvaluationDialog();
                if (ed.EvaluationMonitor.DaysInUse > 30)
                    return true;
            }
            catch (Exception)
            { }

            return false;
        }

        public static bool IsTrialLicense()
        {
            if (Connect.GetProductVersion() == "Trial")
                return true;

            return false;
        }

        /// <summary>
        /// Returns the ProductInfo text before the first semicolon, or the whole text when it has
        /// none. For example, "Lite;A B" gives "Lite". A semicolon at index 0 is not treated as a
        /// separator, so ";x" comes back whole and matches no version. It returns an empty string
        /// when no license is loaded or reading fails.
        /// </summary>
        public static string GetProductVersion()
        {
            string prodVersion = "";

            try
            {
                if (_license != null)
                {
                    int index = _license.ProductInfo.IndexOf(';');
                    if (index > 0)
                        prodVersion = _license.ProductInfo.Substring(0, index);
                    else
                        prodVersion = _license.ProductInfo;
                }
            }
            catch (Exception)
            { }

            return prodVersion;
        }

        /// <summary>
        /// Returns the text after the first semicolon of ProductInfo: "Pro;A B" gives "A B". It
        /// returns empty for trial licenses, for a missing license, and when the semicolon is
        /// absent or at index 0.
        /// </summary>
        protected string GetUserName()
        {
            string userName = "";

            try
            {
                if (_license != null && !Connect.IsTrialLicense())
                {
                    // Get registered name from product info field
                    int index = _license.ProductInfo.IndexOf(';');
                    if (index > 0)
                        userName = _license.ProductInfo.Substring(index + 1, _license.ProductInfo.Length - index - 1);
                }
            }
            catch (Exception)
            { }

            return userName;
        }

        /// <summary>
        /// Loops until a usable license is confirmed or abort is set, and returns !abort. A Pro
        /// license, a Lite license with no Exchange connection, or an unexpired trial that the user
        /// continues all leave the loop with success. Lite keys entered in the dialog only show a
        /// thank-you message, and the next pass checks the Exchange mode. An exception anywhere is
        /// swallowed and the current abort value decides the result, so OnConnection checks the
        /// version again afterwards.
        /// </summary>
        private bool ManageLicenses()
        {
            // License managing
            bool abort = false;
            try
            {
                EncryptedLicenseProvider provider = new EncryptedLicenseProvider();

                // Loads whatever license the file holds; an invalid or missing one makes the first
                // pass fall straight through to the license dialog.
                _license = provider.GetLicense(LICENSE_PARAMETERS, _licenseFile);

                while (!abort)
                {
                    if (IsValidLicense())
                    {
                        if (Connect.IsTrialLicense())
                        {
                            // Shows the evaluation dialog; Continue succeeds only while the trial
                            // has not passed 30 days, Install clears the license so the license
                            // dialog below opens in the same pass, and Exit aborts.
                            EvaluationDialog ed = new EvaluationDialog("Selbeno TuckAway", "Password");
                            ed.TrialDays = 30;
                            ed.Activate();
                            EvaluationDialogResult res = ed.ShowDialog();
                            if (res == EvaluationDialogResult.Continue)
                            {
                                if (!Connect.IsTrialExpired())
                                    break;

                                MessageBox.Show(_trialExpiredMessage, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                abort = true;
                            }
                            else if (res == EvaluationDialogResult.Install)
                            {
                                _license = null;
                            }
                            else if (res == EvaluationDialogResult.Exit)
                                abort = true;

                        }
                        else if (IsLiteLicense())
                        {
                            // Reads the Exchange mode through AppCurrentContext, which
                            // OnConnection fills before calling this method; only olNoExchange is
                            // accepted for Lite.
                            Outlook.OlExchangeConnectionMode curExchMode = AppCurrentContext.GetInstance().OutlookApplication.Session.ExchangeConnectionMode;
                            if (curExchMode == Outlook.OlExchangeConnectionMode.olNoExchange)
                                break;
                            MessageBox.Show(_unlicensedUse, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            abort = true;
                            // Clearing the license makes the !IsValidLicense block below run in
                            // this same pass, so the license dialog still opens; entering a Pro
                            // key there resets abort and succeeds.
                            _license = null;
                        }

                        if (IsProLicense())
                            break;
                    }

                    // Reached when the file held no valid license, or after Install or the Lite
                    // rejection cleared it; the dialog saves its result to the license file path.
                    if (!IsValidLicense())
                    {
                        // Show license dialog.
                        LicenseDialog ld = new LicenseDialog();
                        ld.Activate();
                        // A null result from the dialog means no license was entered; that case is
                        // handled in the else branch below.
                        _license = ld.ShowDialog(_licenseFile, null);

                        if (_license != null)
                        {
                            if (IsValidLicense())
                            {
                                if (!IsTrialLicense())
                                {
                                    if (IsLiteLicense())
                                    {
                                        MessageBox.Show(_activatedLiteMessage, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }

                                    if (IsProLicense())
                                    {
                                        MessageBox.Show(_activatedProMessage, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        abort = false;
                                        break;
                                    }
                                    
                                }
                                else
                                {
                                    MessageBox.Show(_trialExpiredMessage, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    // When the dialog returned a trial license, the message is
                                    // shown and the next pass runs the trial branch with the
                                    // evaluation dialog.
                                    continue;
                                }
                            }
                            else
                                _license = null;
                        }
                        else
                        {
                            // With no key entered, the license is reloaded from the file; an
                            // unexpired trial still lets the add-in start, and anything else
                            // aborts with the activation message.
                            _license = provider.GetLicense(LICENSE_PARAMETERS, _licenseFile);
                            if (Connect.IsTrialLicense() && !Connect.IsTrialExpired())
                                return true;

                            MessageBox.Show(_activationMessage, _messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            abort = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }

            // Returns true both on a confirmed license and when an exception left abort unset.
            if (!abort)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes a fixed trial registration text to the license file on first run, creating the
        /// folder if needed. An existing file is never overwritten, so an entered license survives
        /// later starts. IO failures propagate to OnConnection's catch.
        /// </summary>
        private void InstallTrialLicense()
        {
            string licFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TuckAway\\TuckAway.lic";
            if (Directory.Exists(Path.GetDirectoryName(licFile)))
            {
                if (!File.Exists(licFile))
                {
                    string trialReg = "7D53-2E8A-E1BF-FC4A-A2DD-6DF4-B2BB-DA0F-83BB-AF42-0389-52DA";
                    File.WriteAllText(licFile, trialReg);
                }
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(licFile));
                string trialReg = "7D53-2E8A-E1BF-FC4A-A2DD-6DF4-B2BB-DA0F-83BB-AF42-0389-52DA";
                File.WriteAllText(licFile, trialReg);
            }
        }
        #endregion
        /// <summary>
        ///		Implements the constructor for the Add-in object.
        ///		Place your initialization code within this method.
        /// </summary>
        public Connect()
        {
            _arrInspectorObjects = null;
            _arrCustomWindows = null;
        }

        /// <summary>
        ///      Implements the OnConnection method of the IDTExtensibility2 interface. 
        ///      Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param term='application'>
        ///      Root object of the host application.
        /// </param>
        /// <param term='connectMode'>
        ///      Describes how the Add-in is being loaded.
        /// </param>
        /// <param term='addInInst'>
        ///      Object representing this Add-in.
        /// </param>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            try
            {
                // The application is stored in AppCurrentContext before the license check because
                // the Lite branch of ManageLicenses reads the session from there.
                applicationObject = application;
                _Application = application as Outlook.Application;
                

                // Store current OL instance
                AppCurrentContext.GetInstance().OutlookApplication = _Application;

                // Initialize application settings
                AppGeneralOperations genOps = new AppGeneralOperations();
                AppPluginOptions appSettings = genOps.GetSettingsFromRegistry();
                // Missing settings are replaced by saving defaults; startup stops only when that
                // save fails and also reports a nonzero error number.
                if (null == appSettings && !genOps.SaveSettingsToRegistry() && genOps.Error.ErrorNumber != 0)
                {
                    genOps.Error.HandleError();

                    return;
                }

                // Perform license check
                error = new AppError();
                // The trial file is written before the license check, so on a first run
                // ManageLicenses loads a trial license instead of opening the license dialog at
                // once.
                InstallTrialLicense();
                bool lic = ManageLicenses();
                if (lic)
                {
                    // Checks the version again because ManageLicenses can return true without a
                    // usable license, for example after a swallowed exception; without this gate
                    // the add-in would start unlicensed.
                    if (GetProductVersion() == "Pro" || GetProductVersion() == "Lite" || (IsTrialLicense() && !IsTrialExpired()))
                    {
                        // Initialize TuckAway
                        bool bInitialized = InitializeAddIn();
                        if (!bInitialized)
                        {
                            if (error.ErrorNumber != 0)
                                error.HandleError();
                            else
                            {
                                error = new AppError("TuckAway failed to initialize!");
                                error.HandleError();
                            }

                            return;
                        }

                        // Add form of UI to Outlook Explorer
                        bool isExplorerSuccess = AddControlsToExplorer();
                        if (!isExplorerSuccess)
                        {
                            AppCurrentContext.GetInstance().ShowMessage(new AppGeneralCustomMessage(AppDefs.CUSTOM_MESSAGE_DEFAULT_TITLE,
                                        "TuckAway failed to add controls to Outlook", String.Empty,
                                        AppDefs.CUSTOM_MESSAGE_ICON_ALERT, true, true, false, true));
                            // Throwing sends control to the outer catch, so a failed toolbar setup
                            // also shows the cannot-start error after the custom message.
                            throw new Exception();
                        }
                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                error = new AppError("TuckAway cannot start!", ex);
                error.HandleError();
            }
        }

        /// <summary>
        /// Runs only when the major version string is 14.0 or 11.0. It saves folders, flushes
        /// storage and settings, detaches ItemSend, and then runs the same UI and COM cleanup as
        /// OnDisconnection. Any failure ends the rest of the cleanup quietly.
        /// </summary>
        private void onClose()
        {
            if (IsOutlook2010() || IsOutlook2003())
            {
                try
                {
                    StoreFolders();
                    XMLStorage.FlushStorage();
                    AppCurrentContext.GetInstance().unLoadMeasurementsFile();
                    _Application.ItemSend -= itemSendEventHandler;
                    AppGeneralOperations genOps = new AppGeneralOperations();

                    genOps.SaveSettingsToRegistry();

                    // Remove UI from Outlook Explorer
                    if (_Application != null)
                    {
                        if (IsOutlook2002() || IsOutlook2003() || IsOutlook2007())
                        {
                            Outlook.Explorer explorer = _Application.ActiveExplorer();
                            if (explorer != null)
                            {
                                // CommandBars is indexed by the bar's name here; a name not found
                                // throws, and the surrounding catch then skips the rest of the
                                // cleanup.
                                Office.CommandBar addinBar = explorer.CommandBars[_messageTitle];
                                if (addinBar != null)
                                    addinBar.Delete();
                            }
                        }

                        try
                        {
                            if (_objInspectors != null)
                            {
                                // FinalReleaseComObject drops every runtime reference to the COM
                                // object at once, which lets Outlook free it even if it was
                                // wrapped more than once.
                                Marshal.FinalReleaseComObject(_objInspectors);
                                _objInspectors = null;
                            }

                            // Each struct is released inside its own try, so a failed release of
                            // one inspector's objects does not stop the others.
                            foreach (InspectorObjects sStruct in _arrInspectorObjects)
                            {
                                try
                                {
                                    Marshal.FinalReleaseComObject(sStruct.objInspector);
                                    Marshal.FinalReleaseComObject(sStruct.objInspectorButton);
                                    Marshal.FinalReleaseComObject(sStruct.objInspectorEditBoxEvent);
                                }
                                catch
                                {
                                }
                            }

                            _arrInspectorObjects.Clear();

                            foreach (SubclassedWindows item in _arrCustomWindows)
                            {
                                try
                                {
                                    // ReleaseHandle removes the NativeWindow subclass; it is
                                    // called only while a handle is still attached.
                                    if (item.wndTo != null && item.wndTo.Handle != IntPtr.Zero)
                                        item.wndTo.ReleaseHandle();
                                    if (item.wndSubject != null && item.wndSubject.Handle != IntPtr.Zero)
                                        item.wndSubject.ReleaseHandle();
                                    if (item.wndSend != null && item.wndSend.Handle != IntPtr.Zero)
                                        item.wndSend.ReleaseHandle();
                                }
                                catch
                                {
                                }
                            }
                            _arrCustomWindows.Clear();

                            if (IsOutlook2002() || IsOutlook2003())
                            {
                                // Inspector command bars are found by a name scan that ignores
                                // case, so a missing bar gives null instead of throwing.
                                foreach (Outlook.Inspector objInspector in _Application.Inspectors)
                                {
                                    Office.CommandBar addinBar = FindCommandBar(objInspector.CommandBars, _messageTitle);
                                    if (addinBar != null)
                                        addinBar.Delete();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Passes each top-level store to XMLStorage.StoreFolders; a store that throws is skipped
        /// so the others are still saved.
        /// </summary>
        void StoreFolders()
        {
            foreach (Outlook.MAPIFolder fold in AppCurrentContext.GetInstance().OutlookApplication.Session.Folders)
            {
                try
                {
                    XMLStorage.StoreFolders(fold, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// For an item not yet sent: sets SaveSentMessageFolder so the sent copy is saved in the
        /// destination instead of being moved now. Nothing is changed when the item's parent folder
        /// already has the destination's EntryID.
        /// </summary>
        private void MoveEmailNew(Outlook.MailItem email, Outlook.MAPIFolder destinationFolder)
        {
            if (!(email.Parent as Outlook.MAPIFolder).EntryID.Equals(destinationFolder.EntryID))
            {
                email.SaveSentMessageFolder = destinationFolder;
            }
        }

        /// <summary>
        /// Moves an existing item unless its parent folder already has the destination's EntryID;
        /// it returns true in both cases.
        /// </summary>
        private bool MoveEmailExtn(Outlook.MailItem email, Outlook.MAPIFolder destinationFolder)
        {
            if (!(email.Parent as Outlook.MAPIFolder).EntryID.Equals(destinationFolder.EntryID))
            {
                email.Move(destinationFolder);
            }
            return true;
        }

        /// <summary>
        /// Resolves predFolderID with GetFolderFromID and no store ID; it returns null when no
        /// prediction is set or the lookup throws.
        /// </summary>
        public static Outlook.MAPIFolder GetPredictedFolder()
        {
            try
            {
                if (predFolderID != null && predFolderID.Length > 0)
                {
                    return AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID(predFolderID, null);
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Scans the bars one by one and returns the first whose name matches the target while
        /// ignoring case; nameless bars are skipped. It returns null when nothing matches, when the
        /// collection is null, or when the scan throws.
        /// </summary>
        protected Office.CommandBar FindCommandBar(Office.CommandBars objCommandBars, string strTargetName)
        {
            Office.CommandBar objRetCommandBar = null;

            try
            {
                if (objCommandBars != null)
                {
                    strTargetName = strTargetName.ToLower();
                    objRetCommandBar = null;

                    foreach (Office.CommandBar item in objCommandBars)
                    {
                        if (String.IsNullOrEmpty(item.Name) == false)
                        {
                            string strControlName = item.Name.ToLower();
                            if (strControlName == strTargetName)
                            {
                                objRetCommandBar = item;
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                Ex.ToString();
            }

            return objRetCommandBar;
        }

        // Occurs just before an item is sent to the Outbox straight after send button is clicked
        public void _Application_ItemSend(object Item, ref bool Cancel)
        {
            string subject = "";

            if (Item == null)
                return;

            if (Item is Microsoft.Office.Interop.Outlook.MailItem)
            {
                try
                {
                    Outlook.MailItem mail = (Outlook.MailItem)Item;

                    try
                    {
                        // The flag is set by the inspector buttons after the user has already
                        // chosen a folder; it is deleted here, so it only skips the prompt for
                        // this one send.
                        Outlook.UserProperty userProp = mail.UserProperties.Find("destinationFolderSet", true);
                        if (userProp != null && userProp.Value.Equals(true))
                        {
                            userProp.Delete();
                            return;
                        }
                    }
                    catch { }


                    // Return if default setting is set
                    if (!AppCurrentContext.GetInstance().PluginOptions.PromptOnSending)
                    {
                        if (AppCurrentContext.GetInstance().PluginOptions.AutoFile)
                            return;

                        Outlook.MAPIFolder destinationFolder = AppGeneralOperations.GetDefaultFolder();

                        if (null != destinationFolder)
                        {
                            mail.SaveSentMessageFolder = destinationFolder;
                        }

                        return;
                    }

                    // Prediction uses the subject after one RE/FW-style prefix of each kind is
                    // removed; an empty subject leaves predFolderID as it was.
                    subject = stringPrepare(mail.Subject);
                    if (subject != null && subject.Length > 0)
                    {
                        setPredictedFolder(mail);
                    }

                    // Display dialog form
                    frmSelectFolder formSelectFolder = new frmSelectFolder();
                    // A failed initialization stops only when it reports a nonzero error number;
                    // otherwise the dialog still opens.
                    if (!formSelectFolder.InitializeForm(true, false) && formSelectFolder.Error.ErrorNumber != 0)
                    {
                        formSelectFolder.Error.HandleError();

                        return;
                    }

                    if (formSelectFolder.ShowDialog() == DialogResult.OK)
                    {
                        // Check result from form
                        if (formSelectFolder.SelectedFolder != null)
                        {
                            // Searches only the first level of subfolders in each store, skipping
                            // the destination and folders whose default item type is not mail; a
                            // folder that throws is skipped.
                            if (formSelectFolder.AllThreads)
                            {
                                foreach(Outlook.MAPIFolder store in AppCurrentContext.GetInstance().OutlookApplication.Session.Folders)
                                foreach (Outlook.MAPIFolder fld in store.Folders)
                                {
                                    try
                                    {
                                        
                                        if (fld.DefaultItemType == Outlook.OlItemType.olMailItem)
                                        {
                                            Outlook.Items foldItems = fld.Items;
                                            foldItems.IncludeRecurrences = true;
                                            if (!fld.EntryID.Equals(formSelectFolder.SelectedFolder.EntryID))
                                            {
                                                // Jet-style restriction on the exact prepared
                                                // subject; single quotes are doubled so the filter
                                                // stays well formed, for example It's becomes
                                                // [Subject] = 'It''s'.
                                                String strFilter = "[Subject] = '" + subject.Replace("'", "''") + "'";
                                                foldItems = foldItems.Restrict(strFilter);
                                                if (null != foldItems && foldItems.Count > 0)
                                                {
                                                    // Items is 1-based, and the loop counts down because
                                                    // each move takes an item out of the restricted
                                                    // collection and would shift the later indexes.
                                                    for (int i = foldItems.Count; i >= 1; i--)
                                                    {
                                                        if (foldItems[i] is Outlook.MailItem)
                                                        {
                                                            Outlook.MailItem m = (Outlook.MailItem)foldItems[i];
                                                            // Only messages that were sent or received are
                                                            // moved; other matching items with neither are left
                                                            // in place.
                                                            if (m.Sent || (m.ReceivedByName != null))
                                                            {
                                                            MoveEmailExtn(m, formSelectFolder.SelectedFolder);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                            try
                            {
                                if (null != mail)
                                    MoveEmailNew(mail, formSelectFolder.SelectedFolder);
                            }
                            catch { }
                            // History is stored under the prepared subject, the same key form that
                            // setPredictedFolder looks up.
                            XMLStorage.StoreHistory(mail, formSelectFolder.SelectedFolder, subject);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = new AppError("Could not add handle Move Email Click Action!", ex);
                    error.HandleError();
                }
            }                                         
        }

        private void onFoldersUpdate(object item)
        {
        }
        /// <summary>
        /// Tries in order: the subject history entry if its folder still resolves, then the
        /// recipient history entry, then the default folder, then favoriteFolder if it resolves. It
        /// returns true when one of them set predFolderID. A null mail item returns false and
        /// leaves predFolderID null.
        /// </summary>
        private bool setPredictedFolder(Outlook.MailItem mailItem)
        {
            predFolderID = null;

            XmlNode node; // XML node variable used in different checks for quering and simplification
            
            String id = null;

            String senderName = "";

            if (mailItem == null)
                return false;

            // by_recipient
            if (mailItem.ReceivedByName != null)
            {
                senderName = mailItem.SenderName;
            }
            else if (mailItem.To != null && mailItem.To.Length > 0)
            {
                String[] arr = mailItem.To.Split(';');
                if (arr != null)
                {
                    senderName = arr[0];
                }
            }

            if (mailItem.Subject != null && mailItem.Subject.Length > 0)
            {
                // Quotes are replaced as StoreHistory replaces them before the key is shifted.
                node = XMLStorage.findNodeByAttr("By_subject", XMLStorage.Obfuscate(stringPrepare(mailItem.Subject).Replace("\"", "&qout"), 0));
                if (node != null)
                {
                    id = XMLStorage.Obfuscate(node.Attributes[2].Value, 1);

                    try
                    {
                        // A stored folder that no longer resolves, or a lookup that throws, falls
                        // through to the recipient lookup instead of failing.
                        if (AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID(id, null) != null)
                        {
                            predFolderID = id;
                            if (predFolderID != null)
                            {
                                return true;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }

            
            if (predFolderID == null && senderName != null && senderName.Length != 0)
            {
                // The recipient entry keeps its folder in attribute index 1, and that ID is
                // accepted without checking that the folder still exists.
                node = XMLStorage.findNodeByAttr("By_recipient", XMLStorage.Obfuscate(senderName, 0));
                if (node != null)
                {
                    predFolderID = XMLStorage.Obfuscate(node.Attributes[1].Value, 1);
                    if (predFolderID != null)
                    {
                        return true;
                    }
                }
            }
            if (predFolderID == null)
            {
                Outlook.MAPIFolder fold = AppGeneralOperations.GetDefaultFolder();
                if (null != fold)
                {
                    predFolderID = fold.EntryID;
                    if (predFolderID != null)
                    {
                        return true;
                    }
                }
                if (predFolderID == null || predFolderID.Length == 0)
                {
                    if (favoriteFolder != null)
                    {
                        try
                        {
                            id = favoriteFolder.Attributes[1].Value;
                            if (AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID(id, null) != null)
                            {
                                predFolderID = id;
                                if (predFolderID != null)
                                {
                                    predFolderID = id;
                                    return true;
                                }
                            }
                        }
                        catch
                        {

                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shows the settings form modally; any failure is stored in the shared error and reported.
        /// </summary>
        private void crossVersionSettingButton()
        {
            try
            {
                frmSettings formSettings = new frmSettings();
                formSettings.ShowDialog();
            }
            catch (Exception ex)
            {
                error = new AppError("Could not handle Settings Button Click!", ex);
                error.HandleError();
            }
        }

        /// <summary>
        /// The first selected mail decides the subject, the prediction and the sender used for
        /// thread and sender searches. Several selected items change the first InitializeForm
        /// argument to false. A null selection reports GetSelectedEmails' error, and an empty one
        /// does nothing.
        /// </summary>
        private void crossVersionMoveMailButton()
        {
            String subject = "";
            Boolean severalSelected = false;
            String senderName = "";

            try
            {
                List<Outlook.MailItem> mailItems = GetSelectedEmails();
                if (mailItems == null)
                {
                    if (error.ErrorNumber != 0)
                    {
                        error.HandleError();
                        return;
                    }
                }
                else if (mailItems.Count > 0)
                {
                    if (mailItems.Count > 1)
                        severalSelected = true;
                    Outlook.MailItem mailItem = mailItems[0];

                    subject = stringPrepare(mailItem.Subject);

                    if (subject != null && subject.Length > 0)
                    {
                        // Times the prediction and writes the duration to the context log.
                        DateTime tm1 = DateTime.Now;
                        setPredictedFolder(mailItem);
                        DateTime tm2 = DateTime.Now;
                        TimeSpan tmSpan = (tm2 - tm1);
                        AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + " setPredictedFolder(); " + tmSpan.ToString() + " ");
                    }

                    // Display dialog form
                    frmSelectFolder formSelectFolder = new frmSelectFolder();
                    formSelectFolder.InitializeForm(!severalSelected, true);

                    if (formSelectFolder.ShowDialog() == DialogResult.OK)
                    {
                        //Check result from form
                        if (formSelectFolder.SelectedFolder != null)
                        {
                            
                            // Each selected item is filed on its own, while the thread and sender
                            // searches use the first item's subject, sender and parent folder and
                            // so run again for every selected item.
                            foreach (Outlook.MailItem item in mailItems)
                            {
                                if (formSelectFolder.AllThreads)
                                {
                                    String strFilter;
                                    strFilter = "[Subject] = '" + subject.Replace("'", "''") + "'";
                                    Outlook.MAPIFolder predFold = mailItem.Parent as Outlook.MAPIFolder;
                                    Outlook.Items foldItems = predFold.Items;
                                    foldItems.IncludeRecurrences = true;
                                    // Within the first item's folder, every message with the same
                                    // subject is moved and recorded; when none match, only the
                                    // current item is moved.
                                    if (!predFold.EntryID.Equals(formSelectFolder.SelectedFolder.EntryID))
                                    {
                                        foldItems = foldItems.Restrict(strFilter);
                                        if (null != foldItems && foldItems.Count > 0)
                                        {
                                            for (int i = foldItems.Count; i >= 1; i--)
                                            {
                                                if (foldItems[i] is Outlook.MailItem)
                                                {
                                                    Outlook.MailItem m = (Outlook.MailItem)foldItems[i];
                                                    MoveEmailExtn(m, formSelectFolder.SelectedFolder);
                                                    XMLStorage.StoreHistory(m, formSelectFolder.SelectedFolder, stringPrepare(m.Subject));
                                                }
                                            }
                                        }
                                        else if (null != item)
                                        {
                                            MoveEmailExtn(item, formSelectFolder.SelectedFolder);
                                        }
                                    }
                                    // Then the first-level folders of every store are searched for
                                    // the same subject, as in the ItemSend handler but without the
                                    // sent or received test.
                                    foreach(Outlook.MAPIFolder store in AppCurrentContext.GetInstance().OutlookApplication.Session.Folders)
                                    foreach (Outlook.MAPIFolder fld in store.Folders)
                                    {
                                        try
                                        {
                                            if (fld.DefaultItemType == Outlook.OlItemType.olMailItem)
                                            {
                                                foldItems = fld.Items;
                                                foldItems.IncludeRecurrences = true;
                                                if (!fld.EntryID.Equals(formSelectFolder.SelectedFolder.EntryID))
                                                {
                                                    foldItems = foldItems.Restrict(strFilter);
                                                    if (null != foldItems && foldItems.Count > 0)
                                                    {
                                                        for (int i = foldItems.Count; i >= 1; i--)
                                                        {
                                                            if (foldItems[i] is Outlook.MailItem)
                                                            {
                                                                Outlook.MailItem m = (Outlook.MailItem)foldItems[i];
                                                                MoveEmailExtn(m, formSelectFolder.SelectedFolder);
                                                                XMLStorage.StoreHistory(m, formSelectFolder.SelectedFolder, stringPrepare(m.Subject));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    // All-from-sender moves messages in the first item's folder
                                    // whose SenderName matches exactly; if the sender name is
                                    // empty, nothing is moved for this item.
                                    if (formSelectFolder.AllFromSender)
                                    {
                                        senderName = mailItem.SenderName;
                                        if (senderName != null && senderName.Length > 0)
                                        {

                                            String strFilter;
                                            strFilter = "[SenderName] = '" + senderName.Replace("'", "''") + "'";
                                            Outlook.MAPIFolder predFold = mailItem.Parent as Outlook.MAPIFolder;
                                            Outlook.Items foldItems = predFold.Items;
                                            foldItems.IncludeRecurrences = true;
                                            if (!predFold.EntryID.Equals(formSelectFolder.SelectedFolder.EntryID))
                                            {
                                                foldItems = foldItems.Restrict(strFilter);
                                                if (null != foldItems && foldItems.Count > 0)
                                                {
                                                    for (int i = foldItems.Count; i >= 1; i--)
                                                    {
                                                        if (foldItems[i] is Outlook.MailItem)
                                                        {
                                                            Outlook.MailItem m = (Outlook.MailItem)foldItems[i];

                                                            MoveEmailExtn(m, formSelectFolder.SelectedFolder);
                                                            XMLStorage.StoreHistory(m, formSelectFolder.SelectedFolder, stringPrepare(m.Subject));
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else if (null != item)
                                    {
                                        MoveEmailExtn(item, formSelectFolder.SelectedFolder);
                                    }
                                }

                                // History is recorded for each selected item under its own
                                // prepared subject.
                                XMLStorage.StoreHistory(item, formSelectFolder.SelectedFolder, stringPrepare(item.Subject));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception whose message is exactly "loading" is ignored; any other is
                // reported.
                if (!ex.Message.Equals("loading"))
                {
                    error = new AppError("Could not add handle Move Email Click Action!", ex);
                    error.HandleError();
                }
            }
        }

        private void btnSettings_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            crossVersionSettingButton();
        }

        /// <summary>
        /// Scans each mail profile under the current user's registry for a subkey with the given
        /// fixed name and returns true on the first match; it returns false when the profiles key
        /// is missing or no profile has it.
        /// </summary>
        static Boolean exAccExists()
        {
            String outlookProfileRegistryPath = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
            RegistryKey outlookProfilesKey = Registry.CurrentUser.OpenSubKey(outlookProfileRegistryPath);
            if (outlookProfilesKey != null)
            {
                String[] outlookProfiles = outlookProfilesKey.GetSubKeyNames();
                foreach (String profile in outlookProfiles)
                {
                    RegistryKey outlookProfileRegistry = Registry.CurrentUser.OpenSubKey(outlookProfileRegistryPath + "\\" + profile);
                    if (outlookProfileRegistry != null)
                    {
                        String[] outlookSubProfiles = outlookProfileRegistry.GetSubKeyNames();

                        foreach (String message in outlookSubProfiles)
                        {
                            if (message.Equals("13dbb0c8aa05101a9bb000aa002fc45a"))
                                return true;
                        }
                    }
                }
            }
            else
                return false;
            return false;
        }

        /// <summary>
        /// Removes at most one each of "RE: ", "FW: ", "Re: " and "Fw: ", checked in that order. So
        /// "RE: FW: Report" becomes "Report", while "Fw: RE: x" becomes "RE: x". Null or empty
        /// input is returned unchanged, and other casings such as "re: " are kept.
        /// </summary>
        private string stringPrepare(String value)
        {
            if (value != null && value.Length > 0)
            {
                if (value.StartsWith("RE: "))
                    value = value.Substring(4);
                if (value.StartsWith("FW: "))
                    value = value.Substring(4);
                if (value.StartsWith("Re: "))
                    value = value.Substring(4);
                if (value.StartsWith("Fw: "))
                    value = value.Substring(4);
            }

            return value;
        }

        private void btnMoveEmail_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            crossVersionMoveMailButton();
        }

        /// <summary>
        /// Selection is 1-based; items that are not mail are skipped, so a selection without mail
        /// gives an empty list. On an exception it stores the error and returns null, which the
        /// caller tells apart from empty.
        /// </summary>
        private List<Outlook.MailItem> GetSelectedEmails()
        {
            List<Outlook.MailItem> arrRetList = new List<Outlook.MailItem>();

            try
            {
                Outlook.Selection selection = _Application.ActiveExplorer().Selection;
                if (selection.Count > 0)
                {
                    for (int index = 1; index <= selection.Count; index++)
                    {
                        if (selection[index] is Outlook.MailItem)
                        {
                            arrRetList.Add(selection[index] as Outlook.MailItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = new AppError("Could not read the selected emails!", ex);
                return null;
            }

            return arrRetList;
        }

        /// <summary>
        /// Same move as MoveEmailExtn without a return value; it does nothing when the item is
        /// already in the destination.
        /// </summary>
        private void MoveEmail(Outlook.MailItem email, Outlook.MAPIFolder destinationFolder)
        {
            if (!(email.Parent as Outlook.MAPIFolder).EntryID.Equals(destinationFolder.EntryID))
            {
                email.Move(destinationFolder);
            }
        }

        /// <summary>
        ///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being unloaded.
        /// </summary>
        /// <param term='disconnectMode'>
        ///      Describes how the Add-in is being unloaded.
        /// </param>
        /// <param term='custom'>
        ///      Array of parameters that are host application specific.
        /// </param>
        /// <seealso term='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            try
            {
                // Settings are saved first, so they persist even if the UI cleanup below throws.
                AppGeneralOperations genOps = new AppGeneralOperations();
                genOps.SaveSettingsToRegistry();

                // Remove UI from Outlook Explorer
                if (_Application != null)
                {
                    // Explorer command bars are deleted only for major versions 10.0, 11.0 and
                    // 12.0; the inspector and window cleanup below runs for any version.
                    if (IsOutlook2002() || IsOutlook2003() || IsOutlook2007())
                    {
                        Outlook.Explorer explorer = _Application.ActiveExplorer();
                        if ( explorer != null )
                        {
                            Office.CommandBar addinBar = explorer.CommandBars[_messageTitle];
                            if( addinBar != null )
                                addinBar.Delete();
                        }
                    }
     
                    try
                    {
                        if (_objInspectors != null)
                        {
                            Marshal.FinalReleaseComObject(_objInspectors);
                            _objInspectors = null;
                        }

                        foreach (InspectorObjects sStruct in _arrInspectorObjects)
                        {
                            try
                            {
                                Marshal.FinalReleaseComObject(sStruct.objInspector);
                                Marshal.FinalReleaseComObject(sStruct.objInspectorButton);
                                Marshal.FinalReleaseComObject(sStruct.objInspectorEditBoxEvent);
                            }
                            catch
                            {
                            }
                        }

                        _arrInspectorObjects.Clear();

                        foreach (SubclassedWindows item in _arrCustomWindows)
                        {
                            try
                            {
                                if (item.wndTo != null && item.wndTo.Handle != IntPtr.Zero)
                                    item.wndTo.ReleaseHandle();
                                if (item.wndSubject != null && item.wndSubject.Handle != IntPtr.Zero)
                                    item.wndSubject.ReleaseHandle();
                                if (item.wndSend != null && item.wndSend.Handle != IntPtr.Zero)
                                    item.wndSend.ReleaseHandle();
                            }
                            catch
                            {
                            }
                        }
                        _arrCustomWindows.Clear();

                        if (IsOutlook2002() || IsOutlook2003())
                        {
                            foreach (Outlook.Inspector objInspector in _Application.Inspectors)
                            {
                                Office.CommandBar addinBar = FindCommandBar(objInspector.CommandBars, _messageTitle);
                                if (addinBar != null)
                                    addinBar.Delete();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///		Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        ///     Receives notification when the collection of Add-ins has changed.
        /// </summary>
        /// <param term='custom'>
        ///      Array of parameters that are host application specific.
        /// </param>
        /// <seealso term='IDTExtensibility2' />
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        ///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        ///      Receives notification that the host application has completed loading.
        /// </summary>
        /// <param term='custom'>
        ///      Array of parameters that are host application specific.
        /// </param>
        public void OnStartupComplete(ref System.Array custom)
        {
            // Starts the background folder refresh only once Outlook has finished loading, because
            // it reads Session.Folders.
            InitializeDataThreadTimer();
        }

        /// <summary>
        ///      Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        ///      Receives notification that the host application is being unloaded.
        /// </summary>
        /// <param term='custom'>
        ///      Array of parameters that are host application specific.
        /// </param>
        /// <seealso term='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
            try
            {
                // The folder snapshot is stored before the flush so that the flush writes it out;
                // the ItemSend handler is detached afterwards.
                StoreFolders();
                XMLStorage.FlushStorage();
                AppCurrentContext.GetInstance().unLoadMeasurementsFile();
                _Application.ItemSend -= itemSendEventHandler;
            }
            catch { }
        }
        #region IRibbonExtensibility Members

        /// <summary>
        /// Maps a ribbon ID to an XML resource: the explorer gets Main, the compose window gets
        /// Compose only while message window integration is on, and the read window gets Read.
        /// Other IDs get an empty string, and an unlicensed add-in gets null.
        /// </summary>
        public string GetCustomUI(string strRibbonID)
        {
            string strRetVal = "";

            if (!licensed)
            {
                return null;
            }

            if (strRibbonID == "Microsoft.Outlook.Explorer")
            {
                strRetVal = OutlookSortAddin.Properties.Resources.Main;
            }
            if (strRibbonID == "Microsoft.Outlook.Mail.Compose")
            {
                if (integrateWithMessageWindow == true)
                {
                    strRetVal = Resources.Compose;
                }
            }
            else if (strRibbonID == "Microsoft.Outlook.Mail.Read")
            {
                strRetVal = Resources.Read;
            }
            return strRetVal;
        }

        /// <summary>
        /// Stores the ribbon so that later changes can call Invalidate to refresh the displayed
        /// values.
        /// </summary>
        public void Ribbon_OnLoad(IRibbonUI piRibbonUI)
        {
            _objRibbonUI = piRibbonUI;
        }

        public void On_Explorer_Ribbon_Tuckaway_Button(Object ctrl)
        {
            crossVersionMoveMailButton();
        }

        public void On_Explorer_Ribbon_Setting_Button(Object ctrl)
        {
            crossVersionSettingButton();
        }

        /// <summary>
        /// For a message being composed: predicts a folder, lets the user choose one, shows the
        /// name in the ribbon, redirects the sent copy and records history. It then marks the item
        /// with destinationFolderSet so that ItemSend sends it without asking again.
        /// </summary>
        public void On_Inspector_Ribbon_TuckAwayComposeButton_Clicked(Object ctrl)
        {
            Outlook.Inspector objInspector = _Application.ActiveInspector();
            Outlook.MailItem mailItem = (Outlook.MailItem)objInspector.CurrentItem;
            if (mailItem != null)
            {
                setPredictedFolder(mailItem);
            }

            // Display dialog form
            frmSelectFolder formSelectFolder = new frmSelectFolder();
            if (!formSelectFolder.InitializeForm(true, false) && formSelectFolder.Error.ErrorNumber != 0)
            {
                formSelectFolder.Error.HandleError();

                return;
            }

            //Check result from form
            if (formSelectFolder.ShowDialog() == DialogResult.OK)
            {
                if (formSelectFolder.SelectedFolder != null && mailItem != null)
                {
                    // Set before Invalidate so that the ribbon's getText callback reads the new
                    // folder name when it refreshes.
                    _strEvent = formSelectFolder.SelectedFolder.Name;

                    if (_nOutlookVersion == 2007 || _nOutlookVersion == 2010)
                    {
                        try
                        {
                            if (_objRibbonUI != null)
                                _objRibbonUI.Invalidate();
                        }
                        catch { }
                    }
                    MoveEmailNew(mailItem, formSelectFolder.SelectedFolder);
                    XMLStorage.StoreHistory(mailItem, formSelectFolder.SelectedFolder, stringPrepare(mailItem.Subject));
                    mailItem.UserProperties.Add("destinationFolderSet", Outlook.OlUserPropertyType.olYesNo, false, false).Value = true;
                }
            }
        }

        /// <summary>
        /// For a message that is open for reading: predicts a folder, lets the user choose, moves
        /// the message there and records history; a null current item returns before the dialog.
        /// </summary>
        public void On_Inspector_Ribbon_TuckAwayReadButton_Clicked(Object ctrl)
        {
            Outlook.Inspector objInspector = _Application.ActiveInspector();
            Outlook.MailItem mailItem = (Outlook.MailItem)objInspector.CurrentItem;
            if (mailItem != null)
            {
                setPredictedFolder(mailItem);
            }
            else
            {
                return;
            }

            // Display dialog form
            frmSelectFolder formSelectFolder = new frmSelectFolder();
            if (!formSelectFolder.InitializeForm(true, false) && formSelectFolder.Error.ErrorNumber != 0)
            {
                formSelectFolder.Error.HandleError();

                return;
            }
            //Check result from form
            if (formSelectFolder.ShowDialog() == DialogResult.OK)
            {
                if (formSelectFolder.SelectedFolder != null && mailItem != null)
                {
                    if (_nOutlookVersion == 2007 || _nOutlookVersion == 2010)
                    {
                        try
                        {
                            if (_objRibbonUI != null)
                                _objRibbonUI.Invalidate();
                        }
                        catch { }
                    }
                    MoveEmailExtn(mailItem, formSelectFolder.SelectedFolder);
                    XMLStorage.StoreHistory(mailItem, formSelectFolder.SelectedFolder, stringPrepare(mailItem.Subject));
                }
            }
        }

        /// <summary>
        /// Walks the top-level windows of class rctrl_renwnd32 and stops at the first one whose
        /// handle is tracked. It turns off event raising on that entry's attached wrappers and
        /// clears its handle so SubclassWindows can later subclass that inspector again. Any
        /// failure is ignored.
        /// </summary>
        protected void UnsubclassActiveEditor()
        {
            try
            {
                String className = "rctrl_renwnd32";
                Boolean windowFound = false;
                IntPtr hinspectorWindow = Helper.FindWindowExByClass(IntPtr.Zero, IntPtr.Zero, className, IntPtr.Zero);
                while (hinspectorWindow != IntPtr.Zero)
                {
                    for (int i = 0; i < _arrCustomWindows.Count; i++)
                    {
                        SubclassedWindows scw = (SubclassedWindows)_arrCustomWindows[i];
                        if (scw.hInspectorWnd == hinspectorWindow)
                        {
                            if (scw.wndSend != null && scw.wndSend.Handle != IntPtr.Zero)
                                scw.wndSend._bRaiseEvents = false;
                            if (scw.wndTo != null && scw.wndTo.Handle != IntPtr.Zero)
                                scw.wndTo._bRaiseEvents = false;
                            if (scw.wndSubject != null && scw.wndSubject.Handle != IntPtr.Zero)
                                scw.wndSubject._bRaiseEvents = false;

                            scw.hInspectorWnd = IntPtr.Zero;
                            // The struct was copied out of the list, so the changed copy must be
                            // stored back or the cleared handle would be lost.
                            _arrCustomWindows[i] = scw;

                            windowFound = true;
                            break;
                        }
                    }

                    if (windowFound) break;

                    // Continues the window enumeration after the current handle; a zero result
                    // ends the loop.
                    hinspectorWindow = Helper.FindWindowExByClass(IntPtr.Zero, hinspectorWindow, className, IntPtr.Zero);
                }
            }
            catch { }
        }

        public void On_Explorer_Toolbar_Button_Clicked(Office.CommandBarButton objButton, ref bool bCancelDefault)
        {
        }

        /// <summary>
        /// Command-bar version of the inspector button. A sent message is moved and recorded, and
        /// the method returns before any text box update. An unsent one gets its sent copy
        /// redirected, history recorded, and the destinationFolderSet flag added, and then the
        /// add-in bar's TextBoxEvent edit control shows the folder name.
        /// </summary>
        public void On_Inspector_Toolbar_Button_Clicked(Office.CommandBarButton objButton, ref bool bCancelDefault)
        {
            Outlook.Inspector objInspector = _Application.ActiveInspector();
            Outlook.MailItem mailItem = (Outlook.MailItem)objInspector.CurrentItem;
            Boolean sent = false;
            if (mailItem != null)
            {
                setPredictedFolder(mailItem);
                sent = mailItem.Sent;
            }
            else
            {
                return;
            }

            // Display dialog form
            frmSelectFolder formSelectFolder = new frmSelectFolder();
            // Both branches treat a failed initialization the same way: it stops only when a
            // nonzero error number is reported.
            if (sent)
            {
                if (!formSelectFolder.InitializeForm(true, false))
                {
                    if (formSelectFolder.Error.ErrorNumber != 0)
                    {
                        formSelectFolder.Error.HandleError();

                        return;
                    }
                }
            }
            else if (!formSelectFolder.InitializeForm(true, false) && formSelectFolder.Error.ErrorNumber != 0)
            {
                formSelectFolder.Error.HandleError();

                return;
            }

            //Check result from form
            if (formSelectFolder.ShowDialog() == DialogResult.OK)
            {
                if (formSelectFolder.SelectedFolder != null && mailItem != null)
                {
                    if (sent)
                    {
                        MoveEmailExtn(mailItem, formSelectFolder.SelectedFolder);
                        XMLStorage.StoreHistory(mailItem, formSelectFolder.SelectedFolder, stringPrepare(mailItem.Subject));
                        return;
                    }
                    else
                    {
                        _strEvent = formSelectFolder.SelectedFolder.Name;
                        MoveEmailNew(mailItem, formSelectFolder.SelectedFolder);
                        XMLStorage.StoreHistory(mailItem, formSelectFolder.SelectedFolder, stringPrepare(mailItem.Subject));
                        mailItem.UserProperties.Add("destinationFolderSet", Outlook.OlUserPropertyType.olYesNo, false, false).Value = true;
                    }
                }

                // Reached only for unsent items, and only when the numeric version is 2002 or
                // 2003.
                if (_nOutlookVersion == 2002 || _nOutlookVersion == 2003)
                {
                    try
                    {
                        if (objInspector != null)
                        {
                            Office.CommandBar addinBar = FindCommandBar(objInspector.CommandBars, _messageTitle);

                            if (addinBar != null)
                            {
                                Office.CommandBarControl ctrl = addinBar.FindControl(Office.MsoControlType.msoControlEdit,
                                                                                    Missing.Value,
                                                                                    "TextBoxEvent",
                                                                                    true,
                                                                                    false);

                                if (ctrl != null && ctrl is Office.CommandBarComboBox)
                                {
                                    Office.CommandBarComboBox textbox = (Office.CommandBarComboBox)ctrl;
                                    // Updates the text box only when the name changed; the
                                    // BeginGroup toggle follows every such change.
                                    if (textbox.Text != _strEvent)
                                    {
                                        textbox.Text = _strEvent;
                                        textbox.BeginGroup = true;
                                        textbox.BeginGroup = false;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        #region check outlook version

        /// <summary>
        /// The version helpers compare the first four characters of Application.Version; for
        /// example "12.0.6423.1000" gives "12.0", which IsOutlook2007 matches.
        /// </summary>
        protected bool IsOutlook2010()
        {
            if (GetOutlookMajorVersion() == "14.0")
                return true;

            return false;
        }

        protected bool IsOutlook2007()
        {
            if (GetOutlookMajorVersion() == "12.0")
                return true;

            return false;
        }

        protected bool IsOutlook2003()
        {
            if (GetOutlookMajorVersion() == "11.0")
                return true;

            return false;
        }

        protected bool IsOutlook2002()
        {
            if (GetOutlookMajorVersion() == "10.0")
                return true;

            return false;
        }

        /// <summary>
        /// Returns the numeric version field, which Helper.FindTargetWindows receives to locate
        /// windows.
        /// </summary>
        protected int GetOutlookProductVersion()
        {
            return _nOutlookVersion;
        }

        /// <summary>
        /// Returns an empty string when the application is null or the version is empty; an
        /// exception is shown in a warning box and also yields an empty string.
        /// </summary>
        protected string GetOutlookMajorVersion()
        {
            string strRetVal = "";

            if (_Application != null)
            {
                try
                {
                    string strVersion = _Application.Version;
                    if (!string.IsNullOrEmpty(strVersion))
                        strRetVal = strVersion.Substring(0, 4);
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message + Environment.NewLine + Environment.NewLine + Ex.StackTrace, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return strRetVal;
        }
        #endregion

        #region subclass controls

        /// <summary>
        /// Asks Helper.FindTargetWindows for the inspector windows of this version and skips any
        /// inspector already tracked with a nonzero handle. For each new one it wraps each nonzero
        /// To, Subject and Send handle in a CustomWnd and AssignHandle starts routing that window's
        /// messages to the wrapper. It returns how many inspectors were newly added; an exception
        /// stops the scan and returns the count so far.
        /// </summary>
        protected int SubclassWindows()
        {
            int nRetCount = 0;

            try
            {
                bool bFound;

                ArrayList arrTargetWindows = Helper.FindTargetWindows(GetOutlookProductVersion());

                foreach (InspectorWindows item in arrTargetWindows)
                {
                    // check if subclassed previously
                    bFound = false;
                    foreach (SubclassedWindows subclassedWindow in _arrCustomWindows)
                    {
                        if (subclassedWindow.hInspectorWnd != IntPtr.Zero && subclassedWindow.hInspectorWnd == item.hInspectorWnd)
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        // subclass the to, subject and send windows
                        SubclassedWindows aSubclassedWindows = new SubclassedWindows();
                        aSubclassedWindows.hInspectorWnd = item.hInspectorWnd;

                        if (item.hToWnd != IntPtr.Zero)
                        {
                            aSubclassedWindows.wndTo = new CustomWnd(this, ControlType.To);
                            aSubclassedWindows.wndTo.AssignHandle(item.hToWnd);
                        }

                        if (item.hSubjectWnd != IntPtr.Zero)
                        {
                            aSubclassedWindows.wndSubject = new CustomWnd(this, ControlType.Subject);
                            aSubclassedWindows.wndSubject.AssignHandle(item.hSubjectWnd);
                        }

                        if (item.hSendWnd != IntPtr.Zero)
                        {
                            // The numeric versions 2002 and 2003 get the PaneSend control type for
                            // the send window, and every other version gets Send.
                            if (_nOutlookVersion == 2002 || _nOutlookVersion == 2003)
                            {
                                aSubclassedWindows.wndSend = new CustomWnd(this, ControlType.PaneSend);
                            }
                            else
                            {
                                aSubclassedWindows.wndSend = new CustomWnd(this, ControlType.Send);
                            }
                            aSubclassedWindows.wndSend.AssignHandle(item.hSendWnd);
                        }

                        _arrCustomWindows.Add(aSubclassedWindows);

                        nRetCount++;
                    }
                }
            }
            catch { }

            return nRetCount;
        }
        #endregion

        private void InitializePrerequisites()
        {
        }

        #region events

        // happens when an email address/subject line is modified
        public void OnEvent(ControlType ctype, EventType etype, string strText)
        {
            // The lock serializes events from the several subclassed windows, which all share
            // _strEvent and the current item.
            lock (this)
            {
                string strMsg = ctype.ToString() + etype.ToString();

                // get current mail item object
                Outlook.Inspector objInspector = _Application.ActiveInspector();
                if (objInspector == null)
                    return;

                Outlook.MailItem mailItem = (Outlook.MailItem)objInspector.CurrentItem;
                // The item is saved before its Subject and To are read.
                mailItem.Save();

                // Predict destination folder
                if (!string.IsNullOrEmpty(mailItem.Subject) && !string.IsNullOrEmpty(mailItem.To) &&
                        setPredictedFolder(mailItem) && GetPredictedFolder() != null)
                {
                    _strEvent = GetPredictedFolder().Name;
                    mailItem.SaveSentMessageFolder = GetPredictedFolder();
                }

                // Display destination folder
                if (_nOutlookVersion == 2007 || _nOutlookVersion == 2010)
                {
                    try
                    {
                        if (_objRibbonUI != null)
                            _objRibbonUI.Invalidate();
                    }
                    catch { }
                }
                else if (_nOutlookVersion == 2002 || _nOutlookVersion == 2003)
                {
                    try
                    {
                        if (objInspector != null)
                        {
                            Office.CommandBar addinBar = FindCommandBar(objInspector.CommandBars, _messageTitle);

                            if (addinBar != null)
                            {
                                Office.CommandBarControl ctrl = addinBar.FindControl(Office.MsoControlType.msoControlEdit,
                                                                                Missing.Value,
                                                                                "TextBoxEvent",
                                                                                true,
                                                                                false);

                                if (ctrl != null && ctrl is Office.CommandBarComboBox)
                                {
                                    Office.CommandBarComboBox textbox = (Office.CommandBarComboBox)ctrl;
                                    if (textbox.Text != _strEvent)
                                    {
                                        textbox.Text = _strEvent;
                                        textbox.BeginGroup = true;
                                        textbox.BeginGroup = false;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Ribbon getText callback for the inspector edit box; it returns the last chosen or
        /// predicted folder name, which is empty before any choice.
        /// </summary>
        public string On_Inspector_Ribbon_EditBox_Event_GetText(IRibbonControl control)
        {
            return _strEvent;
        }


        public void OnTimer(Object myObject, EventArgs myEventArgs)
        {
            // Stopping first makes each tick run once; the timer is restarted only on the retry
            // path.
            _timer.Stop();

            // subclass open windows
            if (SubclassWindows() == 0)
            {
                // Ten ticks in a row that add no windows raise the count from 1 to 10, restarting
                // after the first nine, so there are ten attempts in all before the timer stays
                // stopped.
                _nTimerIteration++;

                // continously reattempt if failed to subclass
                if (_nTimerIteration < 10)
                    _timer.Start();
            }
            else
            {
                _nTimerIteration = 10;
            }
        }

        private void storeFoldersThread()
        {
            
        }
        #endregion

        #region timer functions
        /// <summary>
        /// Resets the retry count before starting, so every call allows a full series of ten
        /// attempts.
        /// </summary>
        public void timerStart()
        {
            // used to allow indirect access to the timer from within an InspectorWrapper object
            _nTimerIteration = 0;
            _timer.Start();
        }

        public void timerStop()
        {
            _timer.Stop();
        }
        #endregion

        #region Data updating thread

        /// <summary>
        /// Showing and then hiding the form creates its window handle on this thread, which Invoke
        /// needs. The data thread is marked as a background thread so it does not keep the process
        /// alive.
        /// </summary>
        void InitializeDataThreadTimer()
        {
            func = new MethodInvoker(RefreshOutlookData);
            form = new Form();
            form.Visible = false;
            form.Size = new System.Drawing.Size(0, 0);
            form.StartPosition = FormStartPosition.CenterParent;

            form.Show();
            form.Hide();
            
            OLfolders = AppCurrentContext.GetInstance().OutlookApplication.Session.Folders;

            Thread t = new Thread(new ParameterizedThreadStart(dataThreadTimer_Tick));
            t.IsBackground = true;
            t.Start(OLfolders);
        }

        void dataThreadTimer_Tick(Object fd)
        {
            try
            {
                // Waits 2 seconds after startup, then rebuilds the folder tree every 5 seconds on
                // the add-in's thread, through the hidden form, since Outlook's objects and the
                // shared options belong to that thread. Any exception ends the loop for the rest of
                // the session.
                Thread.Sleep(2000);
                while (true)
                {
                    // Invoke blocks this thread until RefreshOutlookData has finished on the
                    // form's thread.
                    form.Invoke(func);
                    Thread.Sleep(5000);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Builds a new folder tree from the captured folders and replaces BackupFolderRootNode
        /// only when the tree is non-null and has children, so an empty result keeps the previous
        /// tree.
        /// </summary>
        void RefreshOutlookData()
        {
            Node dataNode = FolderTreeFactory.CreateFolderTreeData(new Guid().ToString(), false, OLfolders);
            if (dataNode == null)
                return;
            if (dataNode.Children.Count == 0)
                return;
            AppCurrentContext.GetInstance().PluginOptions.BackupFolderRootNode = dataNode;
        }
        #endregion events
        #endregion
    }
}
