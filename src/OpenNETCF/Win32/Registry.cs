namespace OpenNETCF.Win32

{
	/// <summary>

	/// Provides access to the Windows CE and Pocket PC 2002 registry.

	/// </summary>

	public sealed class Registry

	{

		/// <summary>

		/// HKEY_LOCAL_MACHINE key.

		/// </summary>

		public static readonly RegistryKey LocalMachine = new RegistryKey(0x80000002, @"\HKEY_LOCAL_MACHINE", true, true);



		/// <summary>

		/// HKEY_CURRENT_USER key.

		/// </summary>

		public static readonly RegistryKey CurrentUser = new RegistryKey(0x80000001, @"\HKEY_CURRENT_USER", true, true);



		/// <summary>

		/// HKEY_CLASSES_ROOT key.

		/// </summary>

		public static readonly RegistryKey ClassesRoot = new RegistryKey((uint)0x80000000, @"\HKEY_CLASSES_ROOT", true, true);



		/// <summary>

		/// HKEY_USERS key.

		/// </summary>

		public static readonly RegistryKey Users = new RegistryKey((uint)0x80000003, @"\HKEY_USERS", true, true);

	}

}
