/*
 * Keeps one lazily created shared context that holds the Outlook application object, the plugin
 * options and the last error. Init reads settings from the registry through AppGeneralOperations
 * and stores them on the instance. When logging is enabled, it then opens an append-mode log file
 * under the user's application data folder. log writes to that file and unLoadMeasurementsFile
 * closes it, so log does nothing until Init has run. ShowMessage shows a modal message form and
 * reports whether OK was pressed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace OutlookSortAddin
{

	public class AppCurrentContext
	{
		static private AppCurrentContext _instance;

		private AppError error;
		private Microsoft.Office.Interop.Outlook.Application oApp;
		private AppPluginOptions pluginOptions;
		
		/// <summary>
		/// Missing.Value is the placeholder passed for omitted optional COM arguments.
		/// </summary>
		public object myMissing = System.Reflection.Missing.Value;
		/// <summary>
		/// Static writer that stays null until loadMeasurementsFile succeeds; AutoFlush makes each
		/// line reach the file immediately.
		/// </summary>
		static private StreamWriter fs = null;

		[DebuggerStepThrough]
		private AppCurrentContext()
		{
			error = new AppError();
			oApp = null;
			pluginOptions = new AppPluginOptions();
		}

		[DebuggerStepThrough]
		public static AppCurrentContext GetInstance()
		{
			if (_instance == null)
			{
				_instance = new AppCurrentContext();
			}
			return _instance;
		}

		/// <summary>
		/// Returns false when logging is off. Otherwise it creates the log folder if needed and
		/// opens log.txt for appending, which creates the file when it is absent.
		/// </summary>
		private bool loadMeasurementsFile()
		{
			DirectoryInfo cDIR = null;

			if (!AppCurrentContext.GetInstance().PluginOptions.Logging)
				return false;
			String LogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); 
			String LogDir = LogPath + @"\Celiosoft\";
			String LogFile = LogDir + "log.txt";
			if (!Directory.Exists(LogDir))
			{
				cDIR = Directory.CreateDirectory(LogDir);
				if (cDIR == null)
				{
					return false;
				
				}
			}
			fs = File.AppendText(LogFile);
			if (fs == null)
				return false;
			fs.AutoFlush = true;
			return true;
		}
		/// <summary>
		/// Drops the line silently when logging is off or no log file is open.
		/// </summary>
		public void log(string line)
		{
			if (!AppCurrentContext.GetInstance().PluginOptions.Logging) return;
			if (fs == null) return;
			fs.WriteLine(line);
		}
		public bool unLoadMeasurementsFile()
		{
			if (fs != null)
			{
				fs.Close();
			}
			return true;
		}
		#region Public Functions

		public bool Init()
		{
			try
			{
				AppGeneralOperations apg = new AppGeneralOperations();
				AppPluginOptions settings = apg.GetSettingsFromRegistry();
				// Copy the Plugin options here so that they are easily accessed from any form
				AppCurrentContext.GetInstance().pluginOptions = settings;
				// Log file failures are swallowed so they never fail initialization.
				try
				{
					loadMeasurementsFile();
				}
				catch {
					;
				
				}

				this.pluginOptions = settings;
			}
			catch (Exception ex)
			{
				// A registry read failure is kept in Error for the caller to inspect.
				error = new AppError("Application failed to initialize!", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when the user pressed OK. Failed form setup returns false and reports
		/// the form's error when ErrorNumber is non-zero.
		/// </summary>
		public bool ShowMessage(AppGeneralCustomMessage msg)
		{
			GeneralMessage frm  = new GeneralMessage();
			// create control
			frm.CreateControl();
			if (!frm.InitializeForm(msg))
			{

				if (frm.Error.ErrorNumber != 0)
				{
					frm.Error.HandleError();
					return false;
				}
				else
				{
					return false;
				}
			}
			// Send the form to front
			frm.TopMost = true;
			// Open the form
			using (frm) frm.ShowDialog();
			// We must wait for the user click
			if (!frm.OkPressed)
				return false;
			else
				return true;
		}
		#endregion

		
		#region Public Properties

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

		public Microsoft.Office.Interop.Outlook.Application OutlookApplication
		{
			get
			{
				return oApp;
			}
			set
			{
				oApp = value;
			}
		}

		public AppPluginOptions PluginOptions
		{
			get
			{
				return pluginOptions;
			}
			set
			{
				pluginOptions = value;
			}
		}

		#endregion
	}
}
