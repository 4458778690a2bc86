// A small stand-in for the free-rates web API, which these machines can't reach. It answers
// GET /api/search?q=CODE on 127.0.0.1 with the rate entries of a plain rates file (one
// "FROM TO VALUE" a line) whose from or to currency is CODE. The file is read anew on each request.
using System.Net;
using System.Text.Json;

public static class RatesServer
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string ratesFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "../../../rates.txt");
        Start(port, ratesFile);
        Console.WriteLine($"Rates server on http://127.0.0.1:{port}/api/search?q=BTC, rates from {Path.GetFullPath(ratesFile)}");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string ratesFile)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/api/search/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string code = context.Request.QueryString["q"];
                try
                {
                    var rates = File.ReadAllLines(ratesFile)
                        .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        .Where(entry => entry.Length == 3 && (entry[0] == code || entry[1] == code))
                        .Select(entry => new { from_currency = entry[0], to_currency = entry[1], last_value_raw = entry[2] });
                    context.Response.ContentType = "application/json";
                    context.Response.Close(JsonSerializer.SerializeToUtf8Bytes(rates), false);
                }
                catch (IOException)
                {
                    // The rates file is being replaced by an editor: this fetch fails, the next one reads it.
                    context.Response.StatusCode = 503;
                    context.Response.Close();
                }
            }
        });
        return listener;
    }
}
