namespace OutlookSortAddin
{
    using System;
    using System.Collections;
    using System.Reflection;
    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    ///   Start-up of the add-in once the licence check has passed, and its toolbars for the
    ///   Outlook versions without a ribbon.
    /// </summary>
    public partial class Connect
    {
        /// <summary>
        /// Loads the settings and the filing history and joins the add-in to Outlook's events.
        /// On failure it returns false with the cause in error.
        /// </summary>
        private bool InitializeAddIn()
        {
            try
            {
                if (!AppCurrentContext.GetInstance().Init())
                {
                    error = AppCurrentContext.GetInstance().Error;
                    return false;
                }

                if (!XMLStorage.LoadStorage())
                {
                    error = new AppError("Could not load the filing history!");
                    return false;
                }
                XMLStorage.setFavoriteFolder();

                switch (GetOutlookMajorVersion())
                {
                    case "10.0": _nOutlookVersion = 2002; break;
                    case "11.0": _nOutlookVersion = 2003; break;
                    case "12.0": _nOutlookVersion = 2007; break;
                    case "14.0": _nOutlookVersion = 2010; break;
                }

                _arrInspectorObjects = new ArrayList();
                _arrCustomWindows = new ArrayList();
                _timer = new System.Windows.Forms.Timer();
                _timer.Tick += new EventHandler(OnTimer);

                itemSendEventHandler = new Outlook.ApplicationEvents_11_ItemSendEventHandler(_Application_ItemSend);
                _Application.ItemSend += itemSendEventHandler;

                _objInspectors = _Application.Inspectors;
                _objInspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(_objInspectors_NewInspector);

                // onClose cleans up for these two versions.
                if (IsOutlook2003() || IsOutlook2010())
                {
                    _Explorer = _Application.ActiveExplorer();
                    ((Outlook.ExplorerEvents_10_Event)_Explorer).Close += new Outlook.ExplorerEvents_10_CloseEventHandler(onClose);
                }

                licensed = true;
            }
            catch (Exception ex)
            {
                error = new AppError("TuckAway failed to initialize!", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Outlook 2002, 2003 and 2007 get a command bar with the move and settings buttons; 2010
        /// has the ribbon instead.
        /// </summary>
        private bool AddControlsToExplorer()
        {
            if (!(IsOutlook2002() || IsOutlook2003() || IsOutlook2007()))
                return true;

            try
            {
                _addinCommandBar = _Application.ActiveExplorer().CommandBars.Add(_messageTitle, myMissing, false, true);

                btnMoveEmail = (Office.CommandBarButton)_addinCommandBar.Controls.Add(Office.MsoControlType.msoControlButton, myMissing, myMissing, myMissing, true);
                btnMoveEmail.Caption = _messageTitle;
                btnMoveEmail.Click += new Office._CommandBarButtonEvents_ClickEventHandler(btnMoveEmail_Click);

                btnSettings = (Office.CommandBarButton)_addinCommandBar.Controls.Add(Office.MsoControlType.msoControlButton, myMissing, myMissing, myMissing, true);
                btnSettings.Caption = "Settings";
                btnSettings.Click += new Office._CommandBarButtonEvents_ClickEventHandler(btnSettings_Click);

                _addinCommandBar.Visible = true;
            }
            catch (Exception ex)
            {
                error = new AppError("Could not add the TuckAway toolbar to Outlook!", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Outlook 2002 and 2003 get a command bar in the new window, with the folder button and
        /// the box that shows the folder chosen for the sent copy. Every version then hooks the
        /// window's To, Subject and Send controls from OnTimer.
        /// </summary>
        private void _objInspectors_NewInspector(Outlook.Inspector Inspector)
        {
            try
            {
                if (IsOutlook2002() || IsOutlook2003())
                {
                    InspectorObjects sStruct = new InspectorObjects();
                    sStruct.objInspector = Inspector;

                    Office.CommandBar addinBar = Inspector.CommandBars.Add(_messageTitle, myMissing, false, true);
                    sStruct.objInspectorButton = (Office.CommandBarButton)addinBar.Controls.Add(Office.MsoControlType.msoControlButton, myMissing, myMissing, myMissing, true);
                    sStruct.objInspectorButton.Caption = _messageTitle;
                    sStruct.objInspectorButton.Click += new Office._CommandBarButtonEvents_ClickEventHandler(On_Inspector_Toolbar_Button_Clicked);

                    sStruct.objInspectorEditBoxEvent = (Office.CommandBarComboBox)addinBar.Controls.Add(Office.MsoControlType.msoControlEdit, myMissing, myMissing, myMissing, true);
                    sStruct.objInspectorEditBoxEvent.Tag = "TextBoxEvent";
                    addinBar.Visible = true;

                    _arrInspectorObjects.Add(sStruct);
                }

                timerStart();
            }
            catch (Exception ex)
            {
                error = new AppError("Could not add the TuckAway toolbar to the message window!", ex);
                error.HandleError();
            }
        }
    }
}
