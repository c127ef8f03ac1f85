// Stand-in for the vendor's NFC control (Amira_NFC_Ctrl.NFC_Ctrl): no such reader is present; the
// callers only hold the object.
namespace Amira_NFC_Ctrl
{
    public class NFC_Ctrl
    {
    }
}

namespace Amira
{
    // Only named by a using; this keeps the namespace.
    internal static class AmiraNamespace
    {
    }
}
