/*
 * Runs a paper-trading screen for BTC: cash starts at a fixed balance, an async loop polls a web
 * rate endpoint, and UI buttons buy or sell at the last fetched price. Each successful fetch sets
 * currentPrice, the price label, the rolling priceHistory and the total-value display, so trades
 * are refused until the first fetch succeeds. Buying and selling move value between balance and
 * btcBalance and refresh the same labels. The chart is redrawn by passing scaled points to a
 * UILineRenderer, and OnDestroy clears the flag that ends the polling loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System.Threading.Tasks;
using System;
using System.Globalization;
using System.Collections.Generic;

public class TradingManager : MonoBehaviour
{
    [Header("UI Элементы")]
    public TMP_Text balanceText;
    public TMP_InputField amountInput;
    public TMP_Text portfolioText;
    public TMP_Text priceText;
    public TMP_Text infoDisplay;
    public TMP_Text allMeansDisplay;
    [Header("Настройки графика")]
    public int maxPoints = 10;
    public float chartWidth = 5f;
    public float chartHeight = 3f;
    [Header("Настройки цены")]
    public string priceUrl = "https://free-rates.ru/api/search?q=BTC";
    [Header("Компоненты")]
    public UILineRenderer lineRenderer;
    /// <summary>
    /// Its rect width and height give the pixel area DrawChart maps prices into.
    /// </summary>
    [SerializeField] private RectTransform chartRectTransform;
    private float balance;
    private float btcBalance;
    /// <summary>
    /// Both the opening cash and the line that decides whether total value shows red or green.
    /// </summary>
    private float start_balance = 150000.00f;
    private float allMeans = 150000.00f;
    /// <summary>
    /// Stays 0 until a fetch parses, and both trade methods refuse to run while it is 0 or less.
    /// </summary>
    private float currentPrice = 0f;
    private float purchasePrice = 0f;
    private List<float> priceHistory = new List<float>();
    private bool isUpdating = false;

    void Start()
    {
        
        if (lineRenderer == null)
        {
            // Falls back to a UILineRenderer on the same GameObject; DrawChart skips drawing if
            // this is still null.
            lineRenderer = GetComponent<UILineRenderer>();
        }
        
        balance = start_balance;
        balanceText.text = "Баланс: " + balance.ToString("F2", CultureInfo.InvariantCulture) + "$";
        portfolioText.text = "Портфель BTC:" + btcBalance.ToString();
        
        // Not awaited; the loop's awaits resume on Unity's main thread through its synchronization
        // context, which is what lets the fetch write to UI text.
        _ = StartAutoUpdate();
    }

    public void BuyBTC()
    {
        // Invariant culture means the input must use a dot, so "0.5" parses and "0,5" does not.
        if (!float.TryParse(amountInput.text, NumberStyles.Float,
            CultureInfo.InvariantCulture, out float amount) || amount <= 0)
        {
            UnityEngine.Debug.LogWarning("Некорректное количество для покупки!");
            infoDisplay.text = "Некорректное количество для покупки!";
            return;
        }
        if (currentPrice <= 0)
        {
            UnityEngine.Debug.LogWarning("Цена BTC еще не загружена. Подождите...");
            return;
        }
        // For example, 0.5 BTC at 60000 costs 30000, and the buy goes through only if balance is
        // at least 30000.
        float purchase = amount * currentPrice;

        if (purchase <= balance)
        {
            balance -= purchase;
            btcBalance += amount;
            purchasePrice = currentPrice;

            infoDisplay.text = "Успешно куплено " + amount.ToString() + " BTC за " + purchase.ToString() + "$";
            UpdateAllMeans();
            
            portfolioText.text = "Портфель BTC:" + btcBalance.ToString(CultureInfo.InvariantCulture);
            balanceText.text = "Баланс: " + balance.ToString("F2", CultureInfo.InvariantCulture) + "$";

            UnityEngine.Debug.Log($"Куплено {amount} BTC за {purchase}$");
        }
        else
        {
            UnityEngine.Debug.Log("Не хватает баланса");
            infoDisplay.text = "Не хватает баланса!";
        }
    }

    public void SellBTC()
    {
        if (!float.TryParse(amountInput.text, NumberStyles.Float,
            CultureInfo.InvariantCulture, out float amount) || amount <= 0)
        {
            UnityEngine.Debug.LogWarning("Некорректное количество для продажи!");
            return;
        }

        if (currentPrice <= 0)
        {
            UnityEngine.Debug.LogWarning("Цена BTC еще не загружена. Подождите...");
            infoDisplay.text = "Цена BTC еще не загружена. Подождите...";
            return;
        }

        // Selling the whole holding is allowed, since equality passes.
        if (btcBalance >= amount)
        {
            float proceeds = amount * currentPrice;
            balance += proceeds;
            btcBalance -= amount;

            infoDisplay.text = "Успешно продано " + amount.ToString() + " BTC за " + proceeds.ToString() + "$";
            UpdateAllMeans();

            portfolioText.text = "Портфель BTC:" + btcBalance.ToString(CultureInfo.InvariantCulture);
            balanceText.text = "Баланс: " + balance.ToString("F2", CultureInfo.InvariantCulture) + "$";

            UnityEngine.Debug.Log($"Продано {amount} BTC за {proceeds}$");
        }
        else
        {
            UnityEngine.Debug.Log("Нет биткоинов для продажи");
            infoDisplay.text = "Нет биткоинов для продажи!";
        }
    }

    private async Task StartAutoUpdate()
    {
        isUpdating = true;
        // The flag is checked only between rounds, so a pending delay finishes before the loop
        // notices OnDestroy.
        while (isUpdating && Application.isPlaying)
        {
            await FetchBTCPrice();
            // 36000 ms is 36 seconds, counted from the end of one fetch to the start of the next.
            await Task.Delay(36000);
        }
    }
    
    private async Task FetchBTCPrice()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(priceUrl))
        {
            var operation = request.SendWebRequest();
            
            // Yields each time around instead of blocking, so the frame loop keeps running while
            // the request is in flight.
            while (!operation.isDone)
                await Task.Yield();
            
            if (request.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    string json = request.downloadHandler.text;
                    // JsonUtility cannot read a top-level array, so the expected array response is
                    // wrapped as the items field of RateWrapper.
                    string wrappedJson = "{\"items\":" + json + "}";
                    RateWrapper rateWrapper = JsonUtility.FromJson<RateWrapper>(wrappedJson);

                    if (rateWrapper != null && rateWrapper.items != null && rateWrapper.items.Length > 0)
                    {
                        foreach (var rate in rateWrapper.items)
                        {
                            // Only the first BTC-to-USD entry is used; the break ends the search
                            // after it.
                            if (rate.from_currency == "BTC" && rate.to_currency == "USD")
                            {
                                if (float.TryParse(rate.last_value_raw, NumberStyles.Any, 
                                    CultureInfo.InvariantCulture, out float price))
                                {
                                    currentPrice = price;
                                    priceText.text = "BTC/USD: " + price.ToString("F0", CultureInfo.InvariantCulture) + "$";
                                    AddPriceToChart(price);
                                    UpdateAllMeans();
                                }
                                else
                                {
                                    // An unparsable value is shown raw, while currentPrice, the
                                    // chart and the total keep their previous state.
                                    priceText.text = rate.last_value_raw;
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Ошибка парсинга JSON: " + e.Message);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Ошибка сети: " + request.error);
            }
        }
    }

    void UpdateAllMeans()
    {
        // For example, 100000 cash plus 1 BTC at 40000 gives 140000, which is below 150000 and
        // turns the text red.
        float currentAllMeans = balance + (btcBalance * currentPrice);
        allMeansDisplay.text = "Все средства: " + currentAllMeans.ToString("F0", CultureInfo.InvariantCulture) + "$";
    
        if (currentAllMeans < start_balance)
            allMeansDisplay.color = Color.red;
        else
            allMeansDisplay.color = Color.green;
    }
    
    void AddPriceToChart(float newPrice)
    {
        priceHistory.Add(newPrice);

        // One removal is enough because prices are added one at a time, keeping the list at most
        // maxPoints long.
        if (priceHistory.Count > maxPoints)
        {
            priceHistory.RemoveAt(0);
        }
        DrawChart();
    }

    void DrawChart()
    {
        // A line needs at least two points.
        if (priceHistory.Count < 2 || lineRenderer == null) return;

        float chartWidthPx = chartRectTransform.rect.width;
        float chartHeightPx = chartRectTransform.rect.height;

        float minPrice = priceHistory[0];
        float maxPrice = priceHistory[0];
        foreach (float price in priceHistory)
        {
            if (price < minPrice) minPrice = price;
            if (price > maxPrice) maxPrice = price;
        }
        float priceRange = maxPrice - minPrice;
        // A flat history would divide by zero; with range 1 every point lands on the bottom
        // margin.
        if (priceRange == 0) priceRange = 1;

        int segmentCount = maxPoints - 1;

        List<Vector2> points = new List<Vector2>();
        for (int i = 0; i < priceHistory.Count; i++)
        {
            // With maxPoints 10 and width 450, i = 0 gives -225 and i = 9 gives 225; with only
            // three points the line spans -225 to -125, so it grows rightward as history fills.
            float x = (i / (float)segmentCount) * chartWidthPx - chartWidthPx / 2;
            float marginPercent = 0.1f;
            float marginPx = chartHeightPx * marginPercent;
            float normalizedY = (priceHistory[i] - minPrice) / priceRange;
            // With height 300 the margin is 30, so the lowest price sits at -120 and the highest
            // at 120, centred on the rect's middle.
            float y = (normalizedY * (chartHeightPx - marginPx * 2)) - (chartHeightPx / 2) + marginPx;
            points.Add(new Vector2(x, y));
        }
        lineRenderer.UpdatePoints(points);
    }

    void OnDestroy()
    {
        // Ends the polling loop started in Start.
        isUpdating = false;
    }
    
    void Awake()
    {
        // Forces a 1000 by 700 windowed resolution before any Start runs.
        Screen.SetResolution(1000, 700, false);
    }
    
    public void ExitApplication()
    {
        UnityEngine.Debug.Log("Игра закрывается...");
        Application.Quit();
    }

    public void MinimizeApplication()
    {
        Screen.fullScreenMode = FullScreenMode.Windowed;
        Screen.fullScreen = false;
    }

    public void OpenCryptoSite()
    {
        Application.OpenURL("https://free-rates.ru");
    }
}

[Serializable]
public class Rate
{
    public string from_currency;
    public string to_currency;
    public string last_value_raw;
}

[Serializable]
public class RateWrapper
{
    public Rate[] items;
}
