namespace SELVARIA.Shared.Properties
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The strings of SELVARIA.Shared (Resources.resx).
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager _resourceManager;

		internal static ResourceManager ResourceManager
		{
			get { return _resourceManager ?? (_resourceManager = new ResourceManager("SELVARIA.Shared.Properties.Resources", typeof(Resources).Assembly)); }
		}

		internal static CultureInfo Culture { get; set; }

		internal static string Ready
		{
			get { return ResourceManager.GetString("Ready", Culture); }
		}
	}
}
