/*
 * Loads and stores the add-in's settings as string values under one subkey of HKEY_CURRENT_USER,
 * and resolves the stored default destination folder through the Outlook session.
 * GetSettingsFromRegistry builds a fresh AppPluginOptions from those values.
 * SaveSettingsToRegistry writes back the options held by the AppCurrentContext singleton, using
 * the same value names, so a save followed by a load round-trips. Booleans are stored as their
 * ToString text, and the default folder is stored as an entry ID and a store ID joined by a pipe.
 * The two registry methods catch their failures, record them in the error field exposed through
 * Error, and signal them by returning null or false.
 */
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System;
using Exception = System.Exception;

namespace OutlookSortAddin
{
	public class AppGeneralOperations
	{
        /// <summary>
        /// Holds the most recent failure. Each failed load or save replaces it, and these methods
        /// never reset it on success, so it is meaningful only after a null or false result.
        /// </summary>
        private AppError error;
        private object myMissing = System.Reflection.Missing.Value;

        public AppGeneralOperations()
		{       
            // Starts Error out as a default AppError rather than null.
            error = new AppError();
        }

        /// <summary>
        /// Returns null in two cases: the subkey did not exist, or reading threw. Otherwise each
        /// value that is present overrides the AppPluginOptions constructor default, and a missing
        /// value leaves that default in place. Boolean.TryParse outputs false on text it rejects,
        /// so a malformed flag becomes false rather than being skipped.
        /// </summary>
        public AppPluginOptions GetSettingsFromRegistry()
        {
            RegistryKey rkSt = null;
            AppPluginOptions pluginOptions = null;

            try
            {
                rkSt = Registry.CurrentUser.OpenSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN);

                if (rkSt == null)
                {
                    // On first run the subkey is created empty so a later save can open it, and
                    // the caller gets null and must supply defaults; the finally block closes this
                    // handle.
                    rkSt = Registry.CurrentUser.CreateSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN);
                    return null;
                }

                pluginOptions = new AppPluginOptions();

                // The cast expects string data; a value stored as another registry type throws,
                // lands in the catch and makes the whole load return null.
                string val = (string)rkSt.GetValue(AppDefs.REG_KEY_ADD_BUTTONS_TO_STANDARD_COMMANDBAR);

                if (val != null)
                {
                    bool add;
                    Boolean.TryParse(val, out add);
                    pluginOptions.AddButtonsToStandardCommandBar = add;
                }
                
                val = (string)rkSt.GetValue(AppDefs.REG_KEY_MOVE_ENTIRE_EMAIL_THREAD);

                if (val != null)
                {
                    bool bMoveEntireEmailThread;
                    Boolean.TryParse(val, out bMoveEntireEmailThread);
                    pluginOptions.MoveEntireEmailThread = bMoveEntireEmailThread;
                }

                // get default destination folder details
                val = (string)rkSt.GetValue(AppDefs.REG_KEY_DEFAULT_OUTLOOK_FOLDER);
                if (val != null)
                {
                    // Expects exactly "entry|store": "AB|CD" gives entry "AB" and store "CD". A
                    // saved "|" gives two empty IDs. Text with no pipe or with extra pipes has a
                    // length other than 2 and is ignored, so both IDs keep their empty-string
                    // defaults.
                    string[] sItems = val.Split(AppDefs.CHARACTER_PIPE);

                    if (sItems.Length == 2)
                    {
                        pluginOptions.DefaultFolderEntryID = sItems[0].Trim();
                        pluginOptions.DefaultFolderStoreID = sItems[1].Trim();
                    }
                }

                val = (string)rkSt.GetValue(AppDefs.REG_KEY_FOLDERS_LIST);

                if (val != null)
                {
                    // IsLoaded is set only when a folder list was stored; without one an empty
                    // collection is used, so later lookups still have an object to call.
                    pluginOptions.FoldersTreeCollection = OutlookFolderTreeCollection.FromXML(val);
                    pluginOptions.IsLoaded = true;
                }
                else
                {
                    pluginOptions.FoldersTreeCollection = new OutlookFolderTreeCollection();
                }

                val = (string)rkSt.GetValue(AppDefs.REG_KEY_PROMPT_USER_ON_SENDING);
                if (val != null)
                {
                    bool promptUser;
                    Boolean.TryParse(val, out promptUser);
                    pluginOptions.PromptOnSending = promptUser;
                }

                val = (string)rkSt.GetValue(AppDefs.REG_KEY_LOGGING);
                if (val != null)
                {
                    bool promptUser;
                    Boolean.TryParse(val, out promptUser);
                    pluginOptions.Logging = promptUser;
                }

                val = (string)rkSt.GetValue(AppDefs.REG_KEY_PUBLIC_FOLDERS);
                if (val != null)
                {
                    bool displayPF;
                    Boolean.TryParse(val, out displayPF);
                    pluginOptions.DisplayPF = displayPF;
                }

                val = (string)rkSt.GetValue(AppDefs.REG_KEY_AUTO_FILE_SENT_ITEMS);
                if (val != null)
                {
                    bool autoFile;
                    Boolean.TryParse(val, out autoFile);
                    pluginOptions.AutoFile = autoFile;
                }
            }
            catch (Exception excep)
            {
                error = new AppError("Could not retrieve plugin settings from registry!", excep);
                return null;
            }
            finally
            {
                // Runs on every exit, including the early null returns, so the key handle is
                // released.
                if (rkSt != null)
                    rkSt.Close();
            }

            return pluginOptions;
        }


        /// <summary>
        /// Save plugin's current settings in current user's registry(Software\TuckAway)
        /// </summary>
        /// <returns>bool</returns>
        public bool SaveSettingsToRegistry()
        {
            RegistryKey rkSt = null;

            try
            {
                // Opened writable. If the subkey is missing, or exists but holds no values, this
                // is treated as a first save. PromptOnSending is forced to true and DisplayPF and
                // AutoFile to false in the shared options before anything is written, so those
                // defaults are what get stored.
                rkSt = Registry.CurrentUser.OpenSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN, true);

                if (rkSt == null)
                {
                    AppCurrentContext.GetInstance().PluginOptions.PromptOnSending = true;
                    AppCurrentContext.GetInstance().PluginOptions.DisplayPF = false;
                    AppCurrentContext.GetInstance().PluginOptions.AutoFile = false;

                    // The handle from CreateSubKey is closed and the key reopened with
                    // OpenSubKey(..., true), so the writes below use a writable handle.
                    rkSt = Registry.CurrentUser.CreateSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN);
                    rkSt.Close();
                    rkSt = Registry.CurrentUser.OpenSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN, true);
                }
                else
                {
                    if (rkSt.ValueCount == 0)
                    {
                        AppCurrentContext.GetInstance().PluginOptions.DisplayPF = false;
                        AppCurrentContext.GetInstance().PluginOptions.PromptOnSending = true;
                        AppCurrentContext.GetInstance().PluginOptions.AutoFile = false;
                        // The existing empty key is closed and then reopened the same way;
                        // CreateSubKey on a key that already exists simply opens it.
                        rkSt.Close();
                        rkSt = Registry.CurrentUser.CreateSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN);
                        rkSt.Close();
                        rkSt = Registry.CurrentUser.OpenSubKey(AppDefs.REG_KEY_OUTLOOK_SORT_ADDIN, true);
                    }
                }

                // Each value is written in its own try so the recorded error names the value that
                // failed. The first failure returns false: values written before it stay in the
                // registry, and those after it are not written.
                try
                {
                    rkSt.SetValue(AppDefs.REG_KEY_ADD_BUTTONS_TO_STANDARD_COMMANDBAR, AppCurrentContext.GetInstance().PluginOptions.AddButtonsToStandardCommandBar.ToString());
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_ADD_BUTTONS_TO_STANDARD_COMMANDBAR", excep);
                    return false;
                }

                try
                {
                    rkSt.SetValue(AppDefs.REG_KEY_MOVE_ENTIRE_EMAIL_THREAD, AppCurrentContext.GetInstance().PluginOptions.MoveEntireEmailThread.ToString());
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_MOVE_ENTIRE_EMAIL_THREAD", excep);
                    return false;
                }

                try
                {
                    // Written in the form the loader parses, entry ID, pipe, store ID; a null ID
                    // concatenates as empty text, so both-null IDs are stored as "|".
                    rkSt.SetValue(AppDefs.REG_KEY_DEFAULT_OUTLOOK_FOLDER,
                        AppCurrentContext.GetInstance().PluginOptions.DefaultFolderEntryID + AppDefs.CHARACTER_PIPE + AppCurrentContext.GetInstance().PluginOptions.DefaultFolderStoreID);
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_DEFAULT_OUTLOOK_FOLDER", excep);
                    return false;
                }

                try
                {
                    // A null collection skips this write and leaves any previously stored list
                    // untouched.
                    if (AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection != null)
                    {
                        rkSt.SetValue(AppDefs.REG_KEY_FOLDERS_LIST, AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.ToXML());
                    }
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_FOLDERS_LIST", excep);
                    return false;
                }

                try
                {
                    rkSt.SetValue(AppDefs.REG_KEY_PROMPT_USER_ON_SENDING, AppCurrentContext.GetInstance().PluginOptions.PromptOnSending.ToString());
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_PROMPT_USER_ON_SENDING", excep);
                    return false;
                }

                try
                {
                    rkSt.SetValue(AppDefs.REG_KEY_PUBLIC_FOLDERS, AppCurrentContext.GetInstance().PluginOptions.DisplayPF.ToString());
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_PUBLIC_FOLDERS", excep);
                    return false;
                }

                try
                {
                    rkSt.SetValue(AppDefs.REG_KEY_AUTO_FILE_SENT_ITEMS, AppCurrentContext.GetInstance().PluginOptions.AutoFile.ToString());
                }
                catch (Exception excep)
                {
                    error = new AppError("Could not save TuckAway settings to the registry, REG_KEY_AUTO_FILE_SENT_ITEMS", excep);
                    return false;
                }
            }
            catch (Exception excep)
            {
                // Catches failures outside the per-value blocks, such as opening or creating the
                // subkey.
                error = new AppError("Could not save TuckAway settings to the registry!", excep);
                return false;
            }
            finally
            {
                if (rkSt != null)
                    rkSt.Close();
            }
            return true;
        }


        /// <summary>
        /// Get Object of default destination folder.
        /// </summary>
        public static MAPIFolder GetDefaultFolder()
        {
            // Static, so it does not record anything in Error. Any exception from the lookup, for
            // example IDs that no longer resolve in this session, is swallowed and null is
            // returned.
            MAPIFolder olDefaultFolder = null;

            try
            {
                string sEntryID = AppCurrentContext.GetInstance().PluginOptions.DefaultFolderEntryID;
                string sStoreID = AppCurrentContext.GetInstance().PluginOptions.DefaultFolderStoreID;

                // A lookup is attempted only when at least one ID has text; with both empty, as
                // the constructor leaves them, it returns null. The lookup re-reads both IDs from
                // the shared options.
                if (sEntryID != null || sStoreID != null)
                {
                    if (sEntryID.Length > 0 || sStoreID.Length > 0)
                        olDefaultFolder = AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID(AppCurrentContext.GetInstance().PluginOptions.DefaultFolderEntryID, AppCurrentContext.GetInstance().PluginOptions.DefaultFolderStoreID);
                    else return null;
                }
            }
            catch { }

            return olDefaultFolder;
        }

        public AppError Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
            }
        }
    }
}
