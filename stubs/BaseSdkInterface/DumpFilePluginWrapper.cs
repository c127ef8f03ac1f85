// Stand-in for the base SDK's native crash-dump plug-in (writes a dump when native code crashes):
// that native code is not here. It takes the dump folder and the (un)registration and writes
// nothing, since no native code of the SDK runs that could crash.
namespace BaseSdkInterface
{
    public static class DumpFilePluginWrapper
    {
        public static void SetDumpPath(string path)
        {
        }

        public static void RegisterException()
        {
        }

        public static void UnRegisterException()
        {
        }
    }
}
