/*
 * Resolves services from the running MAUI application's dependency-injection container.
 */
namespace KingdomOfAztec.Services.Implementation
{
    public static class ServicesHelper
    {
        public static TService GetService<TService>() => Current.GetService<TService>();

        public static IServiceProvider Current => IPlatformApplication.Current.Services;
    }
}
