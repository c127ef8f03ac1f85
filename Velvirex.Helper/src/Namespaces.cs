// Namespaces and static types that ConnectCore's files import but that supply none of the types
// those files use. A namespace exists in C# only with a type in it, so each holds one empty marker.
namespace Velvirex.Helper.Config { public static class NamespaceMarker { } }
namespace Velvirex.Helper.Network { public static class NamespaceMarker { } }
namespace Velvirex.Helper.Tccp.Tcp { public static class NamespaceMarker { } }
namespace Velvirex.Helper.Toast { public static class NamespaceMarker { } }
namespace Velvirex.Helper.TCCP { public static class TccpConfigModel { } }
namespace Velvirex.Helper.TCCP.Models { public static class EnumHelper { } }
