/*
 * Defines an exception that carries display text, an error number and a details string, and shows
 * them to the user. HandleError passes those values to a GeneralMessage dialog and then clears
 * them, falling back to a plain MessageBox if the dialog fails. The binder resolves every
 * deserialized type name against the executing assembly, whatever assembly the stream recorded.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace OutlookSortAddin
{
  public class AppError : System.Exception
  {
    #region CLASS MEMBERS
    private string _sText;
    private Int32 _iErrorNumber;
    private String _sDetails;
    #endregion

    #region CLASS PROPERTIES
    #region PROPERTY	: string Text
    public string Text
    {
      #region GET	: Text
      get
      {
        return _sText;
      }
      #endregion

      #region SET	: Text
      set
      {
        _sText = value;
      }
      #endregion
    }
    #endregion

    #region PROPERTY	: Int32 ErrorNumber
    public Int32 ErrorNumber
    {
      #region GET	: ErrorNumber
      get
      {
        return _iErrorNumber;
      }
      #endregion

      #region SET	: ErrorNumber
      set
      {
        _iErrorNumber = value;
      }
      #endregion
    }
    #endregion

    #region PROPERTY	: string ExtraDetails
    public string ExtraDetails
    {
      #region GET	: ExtraDetails
      get
      {
        return _sDetails;
      }
      #endregion

      #region SET	: ExtraDetails
      set
      {
        _sDetails = value;
      }
      #endregion
    }
    #endregion
    #endregion

    #region CLASS CONSTRUCTORS
    /// <summary>
    /// Leaves _sDetails null, so a default instance passes null details to the dialog.
    /// </summary>
    public AppError()
    {
      _sText = String.Empty;
      _iErrorNumber = 0;
    }

    public AppError(string text)
      :
      base(text)
    {
      _sText = text;
      // The number is the text's length, so any non-empty text gives a nonzero number; for
      // example, "Disk full" gives 9.
      _iErrorNumber = _sText.Length;
    }

    /// <summary>
    /// The base message puts text and details on separate lines, with a space on each side of the
    /// line break.
    /// </summary>
    public AppError(string text, string details)
      :
      base(String.Format("{0} {1} {2}", text, Environment.NewLine, details))
    {
      _sText = text;
      _iErrorNumber = _sText.Length;
      _sDetails = details;
    }

    public AppError(string text, Exception ex)
      :
      base(text, ex)
    {
      _sText = text;
      _iErrorNumber = _sText.Length;
      // ex must be non-null, because its Message and StackTrace are read here.
      _sDetails = "ERROR MESSAGE : " + ex.Message + Environment.NewLine + "ERROR STACKTRACE : " + ex.StackTrace;
    }

    public AppError(string text, Exception ex, string extraDetails)
      :
      base(String.Format("{0} {1} {2}", text, Environment.NewLine, extraDetails), ex)
    {
      _sText = text;
      _iErrorNumber = _sText.Length;
      _sDetails = "ERROR MESSAGE : " + ex.Message + Environment.NewLine + "ERROR STACKTRACE : " + ex.StackTrace + Environment.NewLine + "EXTRA : " + extraDetails;
    }
    #endregion

    #region CLASS METHODS
    private void SetDetails(string details)
    {
      _sDetails = details;
    }

    public void HandleError()
    {
      try
      {
        GeneralMessage msg = new GeneralMessage();
        msg.CreateControl();
        if (!msg.InitializeForm(new AppGeneralCustomMessage(AppDefs.CUSTOM_MESSAGE_DEFAULT_TITLE, _sText, _sDetails, AppDefs.CUSTOM_MESSAGE_ICON_ERROR, true, true, false, true)))
        {
          // A nonzero number on the dialog's own Error shows that text and returns early, so this
          // instance's fields are not cleared.
          if (msg.Error.ErrorNumber != 0)
          {
            MessageBox.Show(msg.Error.Text, AppDefs.CUSTOM_MESSAGE_DEFAULT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
          else
            MessageBox.Show("Could not initialize error window!", AppDefs.CUSTOM_MESSAGE_DEFAULT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else
          using (msg) msg.ShowDialog();

        // Clearing runs after the dialog closes or after the generic failure box, so a second
        // HandleError call shows empty text.
        _iErrorNumber = 0;
        _sDetails = _sText = String.Empty;
      }
      catch (Exception ex)
      {
        MessageBox.Show("There was an error while showing the error message! " + ex.StackTrace + Environment.NewLine + ex.Message);
      }
    }
    #endregion
  }

  internal sealed class AllowAllAssemblyVersionsDeserializationBinder : SerializationBinder
  {
    public override Type BindToType(string assemblyName, string typeName)
    {
      Type typeToDeserialize = null;

      // Because the recorded assembly name is replaced with the running assembly's full name, data
      // written by another version of this assembly still finds its types here.
      String currentAssembly = Assembly.GetExecutingAssembly().FullName;

      // In this case we are always using the current assembly
      assemblyName = currentAssembly;

      // Get the type using the typeName and assemblyName
      typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
        typeName, assemblyName));

      // Type.GetType returns null when the name does not resolve, and that null is returned to the
      // formatter.
      return typeToDeserialize;
    }
  }
}
