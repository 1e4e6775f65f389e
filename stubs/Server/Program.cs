// Stand-in of the station's servers: `dotnet run --project stubs/Server` serves them until Ctrl+C.
using PriviTia.Server;

using var app = Station.Start();
Console.WriteLine($"Station stand-in listening on {string.Join(", ", app.Urls)}");
app.WaitForShutdown();
