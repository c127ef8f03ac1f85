// Namespaces that files of the cast window import but that supply none of the types those files use.
// A namespace exists in C# only with a type in it, so each holds one empty marker class.
namespace ObreRen.Constant.ExtendScreen { internal static class NamespaceMarker { } }
namespace ObreRen.Constant.TCCP { internal static class NamespaceMarker { } }
namespace ObreRen.Constant.TccpLib { internal static class NamespaceMarker { } }
namespace ObreRen.Constant.UtilsLibConstant { internal static class NamespaceMarker { } }
namespace ObreRen.Constant.Service { internal static class NamespaceMarker { } }
namespace ObreRen.Constant.Event { internal static class NamespaceMarker { } }
namespace ObreRen.Model.WirelessProjection.QRProtocol { internal static class NamespaceMarker { } }
namespace ObreRen.Message { internal static class NamespaceMarker { } }
namespace ObreRen.Service { internal static class NamespaceMarker { } }
namespace VelroRen.Code { internal static class NamespaceMarker { } }
namespace VelroRen.Tccp.Module.Local.UI { internal static class NamespaceMarker { } }
namespace VelroRen.WPFCtrl { internal static class NamespaceMarker { } }
namespace OneLeap_Cast.Model { internal static class NamespaceMarker { } }
namespace CommonLib.Model { internal static class NamespaceMarker { } }
namespace CommonLib.NativeCommond { internal static class NamespaceMarker { } }
namespace CommonLib { internal static class CEFBrowserExporter { } }
namespace VelroRen.Module { internal static class PreviewEngine { } }
