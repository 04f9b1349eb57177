using System;

namespace Shared
{
	/// <summary>
	/// A device that delivers scanned data through Loaded while it is Enabled.
	/// </summary>
	public abstract class CardReader : IDisposable
	{
		public delegate void LoadedEventHandler(object data);

		public virtual event LoadedEventHandler Loaded;

		public virtual bool Enabled { get; set; }

		public virtual bool IsAvailable
		{
			get { return true; }
		}

		public virtual string ID
		{
			get { return GetType().Name; }
		}

		public virtual void Dispose()
		{
		}

		protected void FireLoaded(object data)
		{
			LoadedEventHandler handler = Loaded;
			if (handler != null)
				handler(data);
		}
	}
}
