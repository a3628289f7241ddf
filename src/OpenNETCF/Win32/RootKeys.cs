namespace OpenNETCF.Win32
{
	/// <summary>
	/// Defines the root keys for the registry (replica of the .NET RegistryKey.RootKeys
	/// enum which is not implemented in CF 1.0)
	/// </summary>
	internal enum RootKeys : uint
	{
		ClassesRoot = 0x80000000,
		CurrentUser = 0x80000001,
		LocalMachine = 0x80000002,
		Users = 0x80000003
	}
}
