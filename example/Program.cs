// Plays the Unity engine's part for the scripts: builds their scene, calls Awake and Start, and
// turns typed commands into the buttons' clicks.
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Scene
{
    const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>Builds the scene and enters play mode; Awake and Start are left to the caller.</summary>
    public static TradingManager Build(string priceUrl, Rect chart)
    {
        Application.isPlaying = true;
        var manager = new GameObject().AddComponent<TradingManager>();
        manager.gameObject.AddComponent<UILineRenderer>();
        var chartRectTransform = new GameObject().AddComponent<RectTransform>();
        chartRectTransform.rect = chart;
        // Set as the engine's serializer sets a private [SerializeField].
        typeof(TradingManager).GetField("chartRectTransform", AnyInstance).SetValue(manager, chartRectTransform);
        manager.balanceText = new TMP_Text();
        manager.portfolioText = new TMP_Text();
        manager.priceText = new TMP_Text();
        manager.infoDisplay = new TMP_Text();
        manager.allMeansDisplay = new TMP_Text();
        manager.amountInput = new TMP_InputField();
        manager.priceUrl = priceUrl;
        return manager;
    }

    /// <summary>Calls a method by name as the engine calls its messages, private ones too.</summary>
    public static object Call(TradingManager manager, string method) =>
        typeof(TradingManager).GetMethod(method, AnyInstance).Invoke(manager, null);
}

public static class Program
{
    public static void Main(string[] args)
    {
        var manager = Scene.Build(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/api/search?q=BTC", new Rect(500, 300));
        Scene.Call(manager, "Awake");
        Scene.Call(manager, "Start");
        Console.WriteLine("Commands: buy AMOUNT, sell AMOUNT, minimize, site, exit");
        string line;
        while (Application.isPlaying && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            if (command == "buy" || command == "sell")
                manager.amountInput.text = words.Length > 1 ? words[1] : "";
            if (command == "buy") manager.BuyBTC();
            else if (command == "sell") manager.SellBTC();
            else if (command == "minimize") manager.MinimizeApplication();
            else if (command == "site") manager.OpenCryptoSite();
            else if (command == "exit") manager.ExitApplication();
            else Console.WriteLine("Unknown command");
            Color color = manager.allMeansDisplay.color;
            Console.WriteLine(string.Join(" | ", manager.balanceText.text, manager.portfolioText.text,
                manager.priceText.text, manager.infoDisplay.text, manager.allMeansDisplay.text));
            Console.WriteLine($"net worth colour: {(color == Color.red ? "red" : color == Color.green ? "green" : "-")}, chart points: {manager.lineRenderer.points.Count}");
        }
    }
}
