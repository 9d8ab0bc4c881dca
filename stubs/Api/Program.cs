// Stand-in for the back-end inspections API: data in memory, seeded from seed.json.
// Start: dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080 [seed file]
using System;
using DalreZa.Api;

var app = ApiServer.Build(args);
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"DalreZa API stand-in listening on {string.Join(", ", app.Urls)}"));
app.Run();
