/*
 * Holds one process-wide service provider that must be registered before any lookup; reading it
 * earlier throws, and each resolve call throws if the requested service is missing.
 */
#nullable enable
using Microsoft.Extensions.DependencyInjection;

namespace CustomerApp
{
    public static class Resolver
    {
        static IServiceProvider? _serviceProvider;
        public static IServiceProvider ServiceProvider => _serviceProvider ?? throw new Exception("Service provider has not been initialized");

        /// <summary>
        /// A later call replaces the earlier provider.
        /// </summary>
        public static void RegisterServiceProvider(IServiceProvider sp)
        {
            _serviceProvider = sp;
        }

        public static T Resolve<T>() where T : class
        {
            return ServiceProvider.GetRequiredService<T>();
        }

        public static object Resolve(Type type)
        {
            return ServiceProvider.GetRequiredService(type);
        }
    }
}
