/*
 * Looks up message strings by name from the PIFile.MsgStrings resources embedded in this assembly,
 * using the standard dispose pattern.
 */
using System;
using System.Reflection;
using System.Resources;

internal class AppRes : IDisposable
{
	private ResourceManager ResMgr;

	public AppRes()
	{
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		ResMgr = new ResourceManager("PIFile.MsgStrings", executingAssembly);
	}

	private void ReleaseResources()
	{
	}

	public string GetString(string Name)
	{
		// Returns null when no resource has this name.
		return ResMgr.GetString(Name);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			ReleaseResources();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
