// Stand-in for Windows.Security.Credentials: a credential is only carried, the WinRT vault is not
// here.
namespace Windows.Security.Credentials
{
    public sealed class PasswordCredential
    {
        public string Password { get; set; }
    }
}
