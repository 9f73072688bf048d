using System;

namespace ixleNor
{
	public partial class CryptProvider : IDisposable
	{
		static int BlockSize = 64;
		bool bInit;
		

		//*** Constructor
		public CryptProvider() : base()
		{
			// by default it's not initialized
			bInit = false;
		}


		#region IDisposable Members

		public void Dispose()
		{
			// disposable pattern - dispose with finalizer disable
			Dispose(true);
			// Called after Dispose(true) so the runtime skips finalizing this object.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
