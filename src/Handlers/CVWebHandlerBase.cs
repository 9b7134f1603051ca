using System;
using CV.WebServer.Services;
using Microsoft.Extensions.DependencyInjection;

namespace CV.WebServer.Handlers
{
    /// <summary>
    /// Shared base of the web handlers. The provider it is given is request-scoped, so only the
    /// services that outlive the request are kept.
    /// </summary>
    public class CVWebHandlerBase
    {
        protected static ICVManagedLoggerService Logger { get; private set; }

        public static void Initialize(IServiceProvider provider)
        {
            Logger ??= provider.GetService<ICVManagedLoggerService>();
        }
    }
}
