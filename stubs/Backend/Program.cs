// Stand-in for the operator's backend: command line start (dotnet run --project stubs/Backend [-- --port N]).
namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8085;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            var server = BackendServer.Start(port);
            Console.WriteLine("listening on " + server.BaseUrl);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
        }
    }
}
