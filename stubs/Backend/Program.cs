// Stand-in for the operator's backend: command line start (dotnet run --project stubs/Backend [-- --port N] [--data FILE]).
namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8085; string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            }
            var server = BackendServer.Start(port, data);
            Console.WriteLine("listening on " + server.BaseUrl + " (data " + server.DataFile + ")");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
        }
    }
}
