// Stand-in for Windows.ApplicationModel and Windows.Management.Deployment (the app package store):
// no packaged apps are installed here, so the package manager finds none.
using System.Collections.Generic;

namespace Windows.ApplicationModel
{
    public sealed class PackageId
    {
        private PackageId() { }

        public string FullName { get; private set; }
    }

    public sealed class Package
    {
        private Package() { }

        public PackageId Id { get; private set; }
    }
}

namespace Windows.ApplicationModel.Wallet
{
    // Only named by a using; this keeps the namespace.
    internal static class WalletNamespace
    {
    }
}

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        public IEnumerable<Windows.ApplicationModel.Package> FindPackagesForUser(string userSecurityId)
            => new List<Windows.ApplicationModel.Package>();
    }
}
