// Namespaces that ConnectCore's files import but that supply none of the types those files use.
// A namespace exists in C# only with a type in it, so each holds one empty marker.
namespace Velvirex.Dictionary.Cast { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.Cmd { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.Common { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.DataReport { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.Enums.TCCPDefine { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.Event { public static class NamespaceMarker { } }
namespace Velvirex.Dictionary.FileControl { public static class NamespaceMarker { } }
