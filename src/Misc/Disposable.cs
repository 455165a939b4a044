using System;

namespace UseFullFunctions.Misc
{
	/// <summary>
	/// Base class for objects which remember whether they were disposed
	/// </summary>
	public abstract class Disposable : IDisposable
	{
		/// <summary>
		/// whether the object is disposed
		/// </summary>
		public bool IsDisposed { get; internal set; }

		/// <summary>
		/// Dispose the object
		/// </summary>
		public virtual void Dispose()
		{
			// Subclasses that override Dispose must call this so that the finalizer skips a second
			// dispose.
			IsDisposed = true;
		}

		/// <summary>
		/// Dispose the object, when it was not disposed before
		/// </summary>
		~Disposable()
		{
			// The finalizer runs on the finalizer thread, so overrides of Dispose must tolerate
			// being called from there.
			if (!IsDisposed)
				Dispose();
		}

		/// <summary>
		/// Create an Disposable
		/// </summary>
		protected Disposable()
		{
		}
	}
}
