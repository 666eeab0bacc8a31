namespace Jalsalio.UI.WPF
{
	/// <summary>
	/// Determines general application properties such as version.
	/// </summary>
	public class AssemblyDetails : UI.Windows.AssemblyDetailsBase
	{
		#region Singleton

		private static AssemblyDetails _instance = null;

		/// <summary>
		/// Get singleton instance of this class.
		/// </summary>
		public static AssemblyDetails Instance
		{
			get
			{
				if (_instance == null) _instance = new AssemblyDetails();
				return _instance;
			}
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether this assembly is built with the <c>DEBUG</c> compilation symbol defined.
		/// </summary>
		public override bool IsBuiltWithDebug
		{
#if DEBUG
			get => true;
#else
			get => false;
#endif
		}
	} // class AssemblyDetails
} // namespace Jalsalio.UI.WPF
