/*
 * Uses a named mutex to tell whether another instance already holds it, and finds the main window
 * of a process by name.
 */
using System;
using System.Threading;
using System.Diagnostics;

/// <summary>
/// Summary description for CAppSingleInst.
/// </summary>
public class AppSingleInst
{
	private Mutex mMutex;
	private bool bOwnMutex;
	
	public AppSingleInst(string AName)
	{
		bOwnMutex = false;
		mMutex = new Mutex(false, AName);
	}

	public bool IsRunning()
	{
		// Acquiring within 50 ms means no one else holds the mutex, so this instance owns it and
		// reports not running.
		bool res = mMutex.WaitOne(50, true);

		bOwnMutex = res;
		
		if (res)
			return false;
		else
			return true;
	}

	public void Release()
	{
		try 
		{
			// Only the owner may release; ReleaseMutex throws ApplicationException otherwise.
			if (bOwnMutex)
				mMutex.ReleaseMutex();
		} 
		catch (ApplicationException) 
		{
		}
	}

	public void Close()
	{
		mMutex.Close();
	}

	public System.IntPtr GetRunningWindow(string ExeName)
	{

		Process[] p = Process.GetProcessesByName(ExeName);

		if (p.Length == 0)
			return IntPtr.Zero;

		foreach (Process OtherP in p) 
		{
			if (OtherP.MainWindowHandle != IntPtr.Zero)
				return OtherP.MainWindowHandle;
		}

		return IntPtr.Zero;
	}
}
