// Stand-in for OpenNETCF.Win32.RegistryKey, which no registry serves: only the members that
// Registry and RegForm call, handed on to the runtime's own Microsoft.Win32 registry.
using System;

namespace OpenNETCF.Win32
{
	public class RegistryKey
	{
		Microsoft.Win32.RegistryKey key;

		public RegistryKey(UInt32 handle, string name, bool writable, bool isRoot)
		{
			switch ((RootKeys)handle)
			{
				case RootKeys.ClassesRoot:
					key = Microsoft.Win32.Registry.ClassesRoot;
					break;
				case RootKeys.CurrentUser:
					key = Microsoft.Win32.Registry.CurrentUser;
					break;
				case RootKeys.LocalMachine:
					key = Microsoft.Win32.Registry.LocalMachine;
					break;
				case RootKeys.Users:
					key = Microsoft.Win32.Registry.Users;
					break;
			}
		}

		RegistryKey(Microsoft.Win32.RegistryKey key)
		{
			this.key = key;
		}

		// Returns null when the subkey does not exist.
		public RegistryKey OpenSubKey(string name)
		{
			Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(name);
			if (subKey == null)
				return null;
			return new RegistryKey(subKey);
		}

		public object GetValue(string name)
		{
			return key.GetValue(name);
		}
	}
}
