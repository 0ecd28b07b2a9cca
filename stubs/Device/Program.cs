// stubs/Device: plays the phone. Starts the app as Android does and takes one command a line from standard input.
using System.Collections.Concurrent;

namespace KingdomOfAztec.Device
{
    public static class Program
    {
        public static int Main()
        {
            var host = new Host();
            host.Start();
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (host.Crashed == null && !commands.IsCompleted)
            {
                if (commands.TryTake(out var command))
                {
                    if (command.Trim() == "quit") break;
                    host.Run(command);
                }
                else host.Wait(16);
            }
            return host.Crashed == null ? 0 : 1;
        }
    }
}
