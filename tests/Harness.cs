using System.Net;
using System.Net.Sockets;
using Xunit;

static class Harness
{
    /// <summary>Sends the console, where the stand-in logs, to a writer that the test reads.</summary>
    public static StringWriter CaptureConsole()
    {
        var console = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(console));
        return console;
    }

    /// <summary>Types the amount into the input field and clicks Buy or Sell.</summary>
    public static void Trade(TradingManager manager, bool buy, string amount)
    {
        manager.amountInput.text = amount;
        if (buy) manager.BuyBTC(); else manager.SellBTC();
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Waits up to five seconds for what the update loop does in the background.</summary>
    public static async Task Until(Func<bool> condition)
    {
        for (int i = 0; i < 250 && !condition(); i++)
            await Task.Delay(20);
        Assert.True(condition());
    }
}
