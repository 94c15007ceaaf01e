/*
 * Lists the predefined Win32 registry root key handle values as unsigned constants.
 */
namespace OpenNETCF.Win32
{
    internal enum RootKeys : uint
    {
        ClassesRoot=0x80000000,
        CurrentUser=0x80000001,
        LocalMachine=0x80000002,
        Users=0x80000003
    }
}
