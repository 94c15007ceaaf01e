// Stand-in for OpenNETCF's RegistryKey (the phone's registry), which no package registry
// serves: it hands every call on to Mono's own Microsoft.Win32 registry.
using System;

namespace OpenNETCF.Win32
{
	public sealed class RegistryKey
	{
		private Microsoft.Win32.RegistryKey clave;

		public RegistryKey(uint handle, string name, bool writable, bool isRoot)
		{
			switch ( (RootKeys)handle )
			{
				case RootKeys.ClassesRoot: clave = Microsoft.Win32.Registry.ClassesRoot; break;
				case RootKeys.CurrentUser: clave = Microsoft.Win32.Registry.CurrentUser; break;
				case RootKeys.LocalMachine: clave = Microsoft.Win32.Registry.LocalMachine; break;
				default: clave = Microsoft.Win32.Registry.Users; break;
			}
		}

		private RegistryKey(Microsoft.Win32.RegistryKey k)
		{
			clave = k;
		}

		public RegistryKey CreateSubKey(string subkey)
		{
			return new RegistryKey(clave.CreateSubKey(subkey));
		}

		/// <summary>
		/// A stored number comes back as uint, the way the phone's registry gives a DWORD; an
		/// absent value gives defaultValue as it was passed.
		/// </summary>
		public object GetValue(string name, object defaultValue)
		{
			object o = clave.GetValue(name);
			if ( o == null )
				return defaultValue;
			if ( o is int )
				return (uint)(int)o;
			return o;
		}

		public void SetValue(string name, object value)
		{
			clave.SetValue(name, value);
			clave.Flush();
		}
	}
}
