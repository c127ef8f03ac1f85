// Namespaces that ConnectCore's files import but that supply none of the types those files use.
// A namespace exists in C# only with a type in it, so each holds one empty marker.
namespace gExtendScreen.gRPC { internal static class NamespaceMarker { } }
namespace gProgram { internal static class NamespaceMarker { } }
namespace gProgram.Protos { internal static class NamespaceMarker { } }
namespace Velvirex.CommandProcessor { internal static class NamespaceMarker { } }
namespace Velvirex.ConnectCore.HttpServer { internal static class NamespaceMarker { } }
