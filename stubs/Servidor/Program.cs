// Stand-in for the sync server: serves GET /Usuarios, /Edificios and /Deptos as the JSON arrays of
// datos.json, on the address given by --urls. See README.md.
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Welvano.Servidor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Crea(args).Run();
        }

        public static WebApplication Crea(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            using JsonDocument datos = JsonDocument.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "datos.json")));
            foreach (JsonProperty lista in datos.RootElement.EnumerateObject())
            {
                string json = lista.Value.GetRawText();
                app.MapGet("/" + lista.Name, () => Results.Text(json, "application/json"));
            }
            return app;
        }
    }
}
