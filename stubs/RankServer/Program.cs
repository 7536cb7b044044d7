// Stand-in for the game's ranking server: entry point, listens on loopback ports 8000-8002 until stdin closes or Ctrl+C.
namespace RankServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int[] ports = { 8000, 8001, 8002 };
        using var stop = new ManualResetEventSlim(false);
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };

        using var server = new Server(ports);
        try { server.Start(); }
        catch (System.Net.Sockets.SocketException e)
        {
            Console.WriteLine("rank-server: cannot listen: " + e.Message);
            return 1;
        }
        Console.WriteLine("rank-server: listening on 127.0.0.1 and ::1, ports " + string.Join(", ", ports));

        var stdinWatcher = new Thread(() =>
        {
            try { while (Console.In.ReadLine() != null) { } } catch (Exception) { }
            stop.Set();
        }) { IsBackground = true };
        stdinWatcher.Start();

        stop.Wait();
        Console.WriteLine("rank-server: stopping");
        return 0;
    }
}
