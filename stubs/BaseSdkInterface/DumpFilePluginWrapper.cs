// Stand-in for the base SDK's native crash-dump plug-in (writes a dump when native code crashes):
// that native code is not here. It keeps the dump folder and whether it is registered, and
// writes nothing, since no native code of the SDK runs that could crash.
namespace BaseSdkInterface
{
    public static class DumpFilePluginWrapper
    {
        private static string dumpPath;

        private static bool registered;

        public static void SetDumpPath(string path)
        {
            dumpPath = path;
        }

        public static void RegisterException()
        {
            registered = true;
        }

        public static void UnRegisterException()
        {
            registered = false;
        }
    }
}
