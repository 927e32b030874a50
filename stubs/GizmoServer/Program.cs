// Stands in for the cloud service "Gizmo" (an Azure Functions app in the original) that the clients of
// 004_EverywhereApi and 007_PrivateApi call: the Copernicus account functions and the Everywhere sheet functions.
// It checks each request with the project's own server parts (Signature, HttpRequestExtensions, Payload, Results)
// and keeps its data with the project's own storage entities (008) in Azure storage or Azurite.
//
// Start: dotnet run --project stubs/GizmoServer -- --port 5080 --schools BY:1234
//   --port        port on 127.0.0.1 (0 picks a free one)
//   --schools     schools to create if absent, "State:Number" separated by commas
//   --JalbebexStorage, --EverywhereStorage   storage connection strings (default: UseDevelopmentStorage=true)
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Jalbebex.Gizmo.Server
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var app = await CreateAsync(args).ConfigureAwait(false);
            await app.RunAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the server on 127.0.0.1 and prepares its storage; the caller starts it.
        /// </summary>
        public static async Task<WebApplication> CreateAsync(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            var port = configuration.GetValue("port", 5080);

            // Signature.GenerateAsync reads the request body synchronously, as the Functions host allowed.
            builder.WebHost.ConfigureKestrel(options =>
            {
                options.AllowSynchronousIO = true;
                options.Listen(IPAddress.Loopback, port);
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            var storage = new GizmoStorage(
                configuration[Storage.Settings.JalbebexStorageName] ?? "UseDevelopmentStorage=true",
                configuration[Storage.Settings.EverywhereStorageName] ?? "UseDevelopmentStorage=true");
            await storage.CreateIfNotExistsAsync().ConfigureAwait(false);

            var schools = (configuration["schools"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var school in schools.Select(s => s.Split(':')))
                await storage.AddSchoolAsync(school[0], school[1]).ConfigureAwait(false);

            builder.Services.AddSingleton(storage);
            builder.Services.AddControllers().AddApplicationPart(typeof(Program).Assembly);

            var app = builder.Build();
            app.MapControllers();
            return app;
        }
    }
}
