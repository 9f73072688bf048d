/*
 * Records a fatal exception and ends the application. The constructor sets a log path in the
 * user's Personal folder and deletes any earlier log there. Both event handlers pass their
 * exception to DispMsg, which appends the time, file version and exception text to that log, shows
 * a stop message and then calls Application.Exit in every case, even when logging fails.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Text;

/// <summary>
/// Summary description for AppExcept.
/// </summary>
internal class AppExcept
{
	private string mLogName;
	
	
	private string GetAppVersion()
	{
		FileVersionInfo v = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);

		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("{0}.{1:00}.{2:0000}.{3}", v.FileMajorPart, v.FileMinorPart,
			v.FileBuildPart, v.FilePrivatePart);

		return sb.ToString();
	}
	
	public AppExcept(string LogName)
	{
		// Try to remove old error file
		try 
		{
			string s = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
						LogName);
			// Set before the delete, so a delete that fails still leaves the path in place for
			// DispMsg.
			mLogName = s;

			File.Delete(s);
		} 
		catch (Exception) 
		{
		}
	}


	public void OnThreadException(object o, ThreadExceptionEventArgs t)
	{
		DispMsg(t.Exception);
	}

	public void OnUnhandledException(object o, UnhandledExceptionEventArgs t)
	{
		DispMsg(t.ExceptionObject as Exception);
	}

	public void DispMsg(Exception e)
	{
		try 
		{
			StringBuilder s = new StringBuilder();
			s.AppendFormat("A fatal error has occurred. Please email {0} to support@vendor.example. Error details:\n\n", mLogName);
			s.AppendFormat("{0}", e.ToString());

			// FileMode.Append creates the log if it is missing and adds to the end of it
			// otherwise.
			StreamWriter f = new StreamWriter(new FileStream(mLogName, FileMode.Append));
			try 
			{
				f.Write(DateTime.Now.ToShortDateString());
				f.Write(" ");
				f.WriteLine(DateTime.Now.ToLongTimeString());
				f.WriteLine("Version {0}", GetAppVersion());
				
				f.WriteLine(e.ToString());
			} 
			finally 
			{
				f.Close();
			}

			MessageBox.Show(s.ToString(), Application.SafeTopLevelCaptionFormat, 
				MessageBoxButtons.OK, MessageBoxIcon.Stop);
		} catch(Exception ex) {
			MessageBox.Show(ex.Message, Application.SafeTopLevelCaptionFormat,
				MessageBoxButtons.OK, MessageBoxIcon.Stop);
		} finally {
			Application.Exit();
		}
	}
}
