/*
 * Runs the trading scene against a local rates server fed from a temporary rates file, and checks
 * the price text, trades, net worth colour and chart as that file changes. Each test starts its
 * own server on a free port. Later fetches call FetchBTCPrice directly and await its task, so each
 * assert follows a finished fetch.
 */
using System.Net;
using UnityEngine;
using Xunit;

public class PriceJobTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own temporary rates file.
    /// </summary>
    readonly string ratesFile = Path.GetTempFileName();

    /// <summary>Starts the scene against a rates server of its own and waits for the first price.</summary>
    async Task<TradingManager> Trading(string rates, int maxPoints = 10)
    {
        File.WriteAllText(ratesFile, rates);
        int port = Harness.FreePort();
        RatesServer.Start(port, ratesFile);
        var manager = Scene.Build($"http://127.0.0.1:{port}/api/search?q=BTC", new Rect(900, 300));
        manager.maxPoints = maxPoints;
        // Only Start is called, not Awake, so these tests leave the screen settings alone.
        Scene.Call(manager, "Start");
        // An empty price text means no price has arrived yet; the wait fails after five seconds.
        await Harness.Until(() => manager.priceText.text != "");
        return manager;
    }

    /// <summary>The next fetch of the update loop, with the rates file edited first.</summary>
    Task Fetch(TradingManager manager, string rates)
    {
        File.WriteAllText(ratesFile, rates);
        return (Task)Scene.Call(manager, "FetchBTCPrice");
    }

    [Fact]
    public async Task LivePriceIsShownAndBadAnswersKeepIt()
    {
        // The server returns only entries with BTC on either side, so USD RUB is dropped. 50000.4
        // is shown as 50000, and with no trades the net worth is the starting 150000, shown in
        // green.
        var manager = await Trading("BTC RUB 7450000.25\nBTC USD 50000.4\nUSD RUB 79\n");
        Assert.Equal("BTC/USD: 50000$", manager.priceText.text);
        Assert.Equal("Все средства: 150000$", manager.allMeansDisplay.text);
        Assert.Equal(Color.green, manager.allMeansDisplay.color);

        // An answer with no BTC/USD entry leaves the shown price as it was.
        await Fetch(manager, "BTC RUB 7450000.25\nUSD RUB 79\n");
        Assert.Equal("BTC/USD: 50000$", manager.priceText.text);
        // Only the first BTC/USD entry counts, and one that does not parse is shown as it came.
        await Fetch(manager, "BTC USD n/a\nBTC USD 60000\n");
        Assert.Equal("n/a", manager.priceText.text);

        var notJson = new HttpListener();
        int port = Harness.FreePort();
        notJson.Prefixes.Add($"http://127.0.0.1:{port}/");
        notJson.Start();
        // This listener answers a single request with HTML instead of JSON; the fetch that reads
        // it leaves the price text unchanged.
        _ = notJson.GetContextAsync().ContinueWith(context => context.Result.Response.Close("<html>busy</html>"u8.ToArray(), false));
        manager.priceUrl = $"http://127.0.0.1:{port}/";
        await (Task)Scene.Call(manager, "FetchBTCPrice");
        Assert.Equal("n/a", manager.priceText.text);

        // The trade still uses 50000.4, the last price that parsed, not anything from the n/a or
        // HTML answers.
        Harness.Trade(manager, buy: true, "1");
        Assert.Equal("Успешно куплено 1 BTC за 50000.4$", manager.infoDisplay.text);
    }

    [Fact]
    public async Task BuyingTakesCashAtTheLivePrice()
    {
        var manager = await Trading("BTC USD 50000\n");

        // 1 BTC at 50000 takes the balance from 150000 to 100000.
        Harness.Trade(manager, buy: true, "1");
        Assert.Equal("Баланс: 100000.00$", manager.balanceText.text);
        Assert.Equal("Портфель BTC:1", manager.portfolioText.text);
        Assert.Equal("Успешно куплено 1 BTC за 50000$", manager.infoDisplay.text);

        // 3 BTC would cost 150000, more than the 100000 left, so nothing changes.
        Harness.Trade(manager, buy: true, "3");
        Assert.Equal("Не хватает баланса!", manager.infoDisplay.text);
        Assert.Equal("Баланс: 100000.00$", manager.balanceText.text);
        Assert.Equal("Портфель BTC:1", manager.portfolioText.text);
        // Only a dot is a decimal separator: "0,1" is refused, not read as 1.
        Harness.Trade(manager, buy: true, "0,1");
        Assert.Equal("Некорректное количество для покупки!", manager.infoDisplay.text);
        Assert.Equal("Портфель BTC:1", manager.portfolioText.text);
    }

    [Fact]
    public async Task SellingAtANewPriceMovesTheNetWorthAndItsColour()
    {
        var manager = await Trading("BTC USD 50000\n");
        Harness.Trade(manager, buy: false, "1");
        Assert.Equal("Нет биткоинов для продажи!", manager.infoDisplay.text);
        // Buying 2 at 50000 leaves 50000 cash; the sale of "0,1" is refused, so 2 BTC remain.
        Harness.Trade(manager, buy: true, "2");
        Harness.Trade(manager, buy: false, "0,1");
        Assert.Equal("Портфель BTC:2", manager.portfolioText.text);

        await Fetch(manager, "BTC USD 40000\n");
        // Selling 1 at 40000 gives 50000 + 40000 = 90000 cash. With 1 BTC left at 40000, the net
        // worth is 130000, below the starting 150000, so it turns red.
        Harness.Trade(manager, buy: false, "1");
        Assert.Equal("Успешно продано 1 BTC за 40000$", manager.infoDisplay.text);
        Assert.Equal("Баланс: 90000.00$", manager.balanceText.text);
        Assert.Equal("Все средства: 130000$", manager.allMeansDisplay.text);
        Assert.Equal(Color.red, manager.allMeansDisplay.color);

        await Fetch(manager, "BTC USD 80000\n");
        // Selling the last BTC at 80000 gives 90000 + 80000 = 170000, all in cash and above
        // 150000, so it turns green.
        Harness.Trade(manager, buy: false, "1");
        Assert.Equal("Баланс: 170000.00$", manager.balanceText.text);
        Assert.Equal("Портфель BTC:0", manager.portfolioText.text);
        Assert.Equal("Все средства: 170000$", manager.allMeansDisplay.text);
        Assert.Equal(Color.green, manager.allMeansDisplay.color);
    }

    [Fact]
    public async Task ChartKeepsTheLastPricesAcrossTheRect()
    {
        // With maxPoints 3, only the last three prices, 400, 100 and 250, stay on the chart.
        var manager = await Trading("BTC USD 200\n", maxPoints: 3);
        foreach (string price in new[] { "400", "100", "250" })
            await Fetch(manager, $"BTC USD {price}\n");

        // The points spread evenly across the 900-wide rect, from -450 to 450. Their range, 100 to
        // 400, maps onto -120 to 120, with the middle price 250 at 0.
        Assert.Equal([new Vector2(-450, 120), new Vector2(0, -120), new Vector2(450, 0)], manager.lineRenderer.points);
        // Three points draw two segments of four vertices each.
        Assert.Equal(8, manager.lineRenderer.mesh.currentVertCount);
    }
}
