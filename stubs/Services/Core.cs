// Stand-in for Unity Gaming Services Core and Authentication: initialisation and anonymous sign-in succeed at once.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() { return Task.CompletedTask; }
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public Task SignInAnonymouslyAsync() { return Task.CompletedTask; }
    }
}
