/*
 * Checks what Awake and Start show when no rates server answers, and that trades refuse bad
 * amounts and wait for a first price. Both tests point the scene at a port that was free when
 * chosen, so fetches fail with a connection error.
 */
using UnityEngine;
using Xunit;

public class StartJobTests
{
    static string NothingListens() => $"http://127.0.0.1:{Harness.FreePort()}/api/search?q=BTC";

    [Fact]
    public async Task StartShowsTheStartingBalanceAndLogsANetworkError()
    {
        var console = Harness.CaptureConsole();
        var manager = Scene.Build(NothingListens(), new Rect(500, 300));
        // Set first so that a windowed 1000 × 700 result can only come from Awake.
        Screen.fullScreen = true;

        Scene.Call(manager, "Awake");
        Assert.Equal((1000, 700, false), (Screen.width, Screen.height, Screen.fullScreen));
        Scene.Call(manager, "Start");

        Assert.Equal("Баланс: 150000.00$", manager.balanceText.text);
        Assert.Equal("Портфель BTC:0", manager.portfolioText.text);
        Assert.Same(manager.GetComponent<UILineRenderer>(), manager.lineRenderer);
        // The failed fetch is only logged to the captured console; the price text stays empty.
        await Harness.Until(() => console.ToString().Contains("Ошибка сети"));
        Assert.Empty(manager.priceText.text);
    }

    [Fact]
    public void TradesWaitForAValidAmountAndTheFirstPrice()
    {
        var manager = Scene.Build(NothingListens(), new Rect(500, 300));
        Scene.Call(manager, "Start");
        // An empty amount and zero are refused with the purchase message for selling as well as
        // buying, before any price is needed.
        foreach (string refused in new[] { "", "0" })
        {
            Harness.Trade(manager, buy: true, refused);
            Assert.Equal("Некорректное количество для покупки!", manager.infoDisplay.text);
            Harness.Trade(manager, buy: false, refused);
            Assert.Equal("Некорректное количество для покупки!", manager.infoDisplay.text);
        }

        // Valid amounts then stop at the missing price, leaving the balance and portfolio at their
        // starting values.
        Harness.Trade(manager, buy: true, "1");
        Harness.Trade(manager, buy: false, "1");

        Assert.Equal("Цена BTC еще не загружена. Подождите...", manager.infoDisplay.text);
        Assert.Equal("Баланс: 150000.00$", manager.balanceText.text);
        Assert.Equal("Портфель BTC:0", manager.portfolioText.text);
    }
}
