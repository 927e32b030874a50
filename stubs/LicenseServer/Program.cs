// Stand-in for the licence server behind Registration.CheckOnline (the online registration of the school number and the
// registration key). It refuses every registration: it holds no licences and issues none.
//   LicenseServer --port <port>        (port 0 takes a free port)
// POST / with the form fields SchoolNumber and RegistrationKey (application/x-www-form-urlencoded or multipart/form-data)
// answers 200 with the text "False": the school number or the registration key is not valid. A request without both
// fields answers 400. Once it listens it writes "Listening on <address>" to its output.
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Jalbebex.Ttg.License.Server {
    public static class Program {
        public static async Task<int> Main(string[] args) {
            int index = Array.IndexOf(args, "--port");
            if (index < 0 || index + 1 >= args.Length || !int.TryParse(args[index + 1], out int port)) {
                Console.Error.WriteLine("LicenseServer --port <port>");
                return 2;
            }

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();
            app.MapPost("/", CheckAsync);

            await app.StartAsync();
            Console.WriteLine("Listening on " + app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            await app.WaitForShutdownAsync();
            return 0;
        }

        private static async Task<IResult> CheckAsync(HttpRequest request) {
            if (!request.HasFormContentType)
                return Results.Text("Die Anfrage ist kein Formular.", "text/plain", statusCode: 400);

            IFormCollection form = await request.ReadFormAsync();
            if (string.IsNullOrWhiteSpace(form["SchoolNumber"]) || string.IsNullOrWhiteSpace(form["RegistrationKey"]))
                return Results.Text("Schulnummer und Registrierungsschlüssel fehlen.", "text/plain", statusCode: 400);

            return Results.Text("False", "text/plain");
        }
    }
}
