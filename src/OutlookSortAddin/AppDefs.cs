using System;

namespace OutlookSortAddin
{
    /// <summary>
    /// Keeps all constant data 
    /// </summary>
    internal static class AppDefs
    {
        /// <summary>
        /// Time for showing messge box in second
        /// </summary>
        public const int MESSAGE_WINDOW_TIME_TO_SHOW = 1;
        
        /// <summary>
        /// This is a path under the user's registry hive, without the hive prefix.
        /// </summary>
        public const string REG_KEY_OUTLOOK_SORT_ADDIN = "Software\\Selbeno\\TuckAway";

        public const string REG_KEY_MOVE_ENTIRE_EMAIL_THREAD = "Move Entire Email Thread";
        public const string REG_KEY_ADD_BUTTONS_TO_STANDARD_COMMANDBAR = "Add Buttons To Standard CommandBar";
        public const string REG_KEY_DEFAULT_OUTLOOK_FOLDER = "Default Folder";
        public const string REG_KEY_FOLDERS_LIST = "Folder List";
        public const string REG_KEY_PROMPT_USER_ON_SENDING = "Prompt User On Sending";
        /// <summary>
        /// Nested under the add-in key, so removing that key also removes these settings.
        /// </summary>
        public const string REG_KEY_OUTLOOK_OFFLINEEXCHANGE_ADDIN = "Software\\Selbeno\\TuckAway\\offlineexchange";
        public const string REG_KEY_LOGGING = "Logging";
        public const string REG_KEY_PUBLIC_FOLDERS = "Display Public Folders";
        public const string REG_KEY_AUTO_FILE_SENT_ITEMS = "Auto-file sent emails";

        // Constant characters

        /// <summary>
        /// equal
        /// </summary>
        public static char CHARACTER_EQUAL = '=';
        /// <summary>
        /// Sort criteria sepatator
        /// </summary>
        public static char CHARACTER_PIPE = '|';
        /// <summary>
        /// Auto-move criteria separator
        /// </summary>
        public static char CHARACTER_COMMA = ',';
        /// <summary>
        /// Point
        /// </summary>
        public static char CHARACTER_POINT = '.';

        public static char CHARACTER_MINUS = '-';
        public static char CHARACTER_DOT_AND_COMMA = ';';
 
        public static String NEWLINE = Environment.NewLine;
        
        public static string CUSTOM_MESSAGE_BUTTON_OK = "OK";
        public static string CUSTOM_MESSAGE_BUTTON_CANCEL = "Cancel";
        public static string CUSTOM_MESSAGE_BUTTON_DETAILS = "Details";
        public static string CUSTOM_MESSAGE_BUTTON_YES = "Yes";
        public static string CUSTOM_MESSAGE_BUTTON_NO = "No";
        
        /// <summary>
        /// Fatal Error, Red Question
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_QUESTION = 3;
        /// <summary>
        /// Medium Error, Red X
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_ERROR = 0;
        /// <summary>
        /// Caution, blue (i)
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_DETAILS = 2;
        /// <summary>
        /// Information, Green ok
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_OK = 4;
        /// <summary>
        /// Warning, Yellow (!)
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_ALERT = 1;
        /// <summary>
        /// Locked
        /// </summary>
        public static int CUSTOM_MESSAGE_ICON_LOCKED = 5;

        /// <summary>
        /// Used as the dialog title when no other title is supplied.
        /// </summary>
        public static string CUSTOM_MESSAGE_DEFAULT_TITLE = "TuckAway";

        /// <summary>
        /// Folder names are compared against these literal strings, so the exact spelling and case
        /// matter.
        /// </summary>
        public static string EMAIL_PERSONAL_FOLDERS = "Personal Folders";
        public static string EMAIL_PUBLIC_FOLDERS = "PUBLIC FOLDERS";


    }
}
