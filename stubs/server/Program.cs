// The back-office server's stand-in: `dotnet run --project stubs/server -- PORT` listens on
// 127.0.0.1:PORT (5080 when no port is given).
Prinotix.StandIn.Server.Build(args.Length > 0 ? args[0] : "5080", out _).Run();
