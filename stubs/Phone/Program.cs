// Stand-in for the phone itself: starts AppMarket as the phone does and reads one command a line
// from stdin (screen, tap, type, select, appbar, back, go, wait, ok/cancel, network, away, quit).
// At the end of input the app is closed and its process ends.
using System;
using System.Text;

static class Program
{
    static void Main()
    {
        Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
        using (var phone = new WindowsPhone.Host.Phone(Console.Out))
        {
            phone.Start(() => new AppMarket.App(), AppContext.BaseDirectory);
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null) phone.Execute(line);
        }
        Environment.Exit(0); // the app's process ends, and the threads it still runs end with it
    }
}
