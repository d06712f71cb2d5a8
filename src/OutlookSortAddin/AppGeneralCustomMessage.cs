/*
 * Holds the settings of one custom message dialog: icon index, title, message text, optional
 * details text, and flags for which buttons appear and which one is the default. The constructors
 * only fill the fields, and each property reads or writes one field without checks. Any value is
 * kept as given, including null strings or icon indexes outside the AppDefs CUSTOM_MESSAGE_ICON
 * range of 0 to 5.
 */
using System;

namespace OutlookSortAddin
{
    public class AppGeneralCustomMessage
    {
        private int _iIconIndex;
        private string _sTitle;
        private string _sMessage;
        private string _sDetails;
        private bool _bButtonYesPresent;
        private bool _bButtonNoPresent;
        private bool _bOkCancelOrYesNO;
        private bool _bYesDefault;

        public AppGeneralCustomMessage()
        {
            // -1 matches none of the AppDefs CUSTOM_MESSAGE_ICON values (0 to 5), so a default
            // message has no icon selected until IconIndex is set.
            _iIconIndex = -1;
            _sMessage = _sTitle = _sDetails = String.Empty;
            // Chained assignment sets the OK/Cancel flag and both button flags to true.
            _bOkCancelOrYesNO = _bButtonYesPresent = _bButtonNoPresent = true;
            _bYesDefault = true;
        }

        public AppGeneralCustomMessage(string Title, string Message, string Details, int IconIndex, bool OkCancel, bool OkPresent, bool CancelPresent, bool YesDefault)
        {
            _iIconIndex = IconIndex;
            _sTitle = Title;
            _sMessage = Message;
            _sDetails = Details;
            _bOkCancelOrYesNO = OkCancel;
            _bYesDefault = YesDefault;
            // OkPresent feeds the Yes/OK flag and CancelPresent the No/Cancel flag, so the OK and
            // Yes names share one field and Cancel and No share the other.
            _bButtonNoPresent = CancelPresent;
            _bButtonYesPresent = OkPresent;
        }
       



        /// <summary>
        /// Standart message
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="Message"></param>
        /// <param name="IconIndex"></param>
        /// <param name="OkCancel"></param>
        /// <param name="OkPresent"></param>
        /// <param name="CancelPresent"></param>
        /// <param name="YesDefault"></param>
        public AppGeneralCustomMessage(string Title, string Message, int IconIndex, bool OkCancel, bool OkPresent, bool CancelPresent, bool YesDefault)
        {
            _iIconIndex = IconIndex;
            _sTitle = Title;
            _sMessage = Message;
            // Unlike the three-argument constructor, this one sets Details to an empty string
            // instead of leaving it unassigned.
            _sDetails = String.Empty;
            _bOkCancelOrYesNO = OkCancel;
            _bYesDefault = YesDefault;
            _bButtonNoPresent = CancelPresent;
            _bButtonYesPresent = OkPresent;
        }  
        
        /// <summary>
        /// Standart Yes/No message
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="Message"></param>
        /// <param name="IconIndex"></param>
        public AppGeneralCustomMessage(string Title, string Message, int IconIndex)
        {
            // Details is not assigned here, so it keeps the string field default of null, and code
            // reading Details must allow for that. Only the Yes/OK button flag is on, and Yes is
            // the default.
            _iIconIndex = IconIndex;
            _sTitle = Title;
            _sMessage = Message;
            _bOkCancelOrYesNO = true;
            _bYesDefault = true;
            _bButtonYesPresent = true;
            _bButtonNoPresent = false;
        }  

        /// <summary>
        /// Icon index
        /// </summary>
        public int IconIndex
        {
            get { return _iIconIndex; }
            set { _iIconIndex = value; }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return _sTitle; }
            set { _sTitle = value; }
        }

        /// <summary>
        /// Message
        /// </summary>
        public string Message
        {
            get { return _sMessage; }
            set { _sMessage = value; }
        }

        /// <summary>
        /// Details
        /// </summary>
        public string Details
        {
            get { return _sDetails; }
            set { _sDetails = value; }
        }

        /// <summary>
        /// Present buttons
        /// </summary>
        public bool OkCancelButtons
        {
            get { return _bOkCancelOrYesNO; }
            set { _bOkCancelOrYesNO = value; }
        }

        /// <summary>
        /// Yes/Ok button
        /// </summary>
        public bool ButtonYesPresent
        {
            get { return _bButtonYesPresent; }
            set { _bButtonYesPresent = value; }
        }

        /// <summary>
        /// No/Cancel button
        /// </summary>
        public bool ButtonNoPresent
        {
            get { return _bButtonNoPresent; }
            set { _bButtonNoPresent = value; }
        }

        /// <summary>
        /// Default button
        /// </summary>
        public bool ButtonYesDefault
        {
            get { return _bYesDefault; }
            set { _bYesDefault = value; }
        }
    }
}
