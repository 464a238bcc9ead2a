// Example: initialises the Nex8 Tracker and sends each kind of event; the Android bridge stand-in prints
// every native call with the JSON the tracker built.
using System.Collections.Generic;
using Nex8Tracking;

static class Program
{
    static void Main()
    {
        var tracker = Tracker.Instance;
        tracker.Initialize("example-sdk-key");
        tracker.SetTrackingMode(Tracker.Mode.Debug);
        tracker.OpenedApp();
        tracker.StartSession();

        // The two items fill different fields: the first a quantity and unit price, the second a
        // stock and an amount price; each builder chain ends in Build.
        var items = new List<Item>
        {
            new Item.Builder().SetCategory1("avatar").SetName("Player_ROBO_02").SetCode("robo02").SetCurrency("JPY").SetQuantity(1).SetUnitPrice(120).Build(),
            new Item.Builder().SetCategory1("kit").SetName("RepairKit3").SetCode("kit3").SetStock(10).SetAmountPrice(240).Build(),
        };
        tracker.DisplayedItems(items);
        tracker.AddedToShippingCart(items);
        // 360 is the first item's 120 × 1 plus the second item's 240.
        tracker.BoughtItems("order-0001", 360, 0, 0, 27, items);

        var member = new Member.Builder().SetSex(Member.Sex.Female).SetGeneration(Member.Generation.Twenties).SetBirthTime(1999).SetOccupation("engineer").SetResidence("Tokyo").SetAccountId("user-42").Build();
        tracker.RegisteredMember(member);
        tracker.LoggedIn(member);
        tracker.PageView("journey://title");
        tracker.SearchedItems("robot");
        // One event's parameters may mix value kinds: an int, a double and a string here.
        tracker.CustomEvent("stage_clear", new List<CustomParameter> { new CustomParameter("flag", 3), new CustomParameter("distance", 125.5), new CustomParameter("avatar", "robo02") });
        // An event may also carry no parameter list at all: null is passed.
        tracker.CustomEvent("title_open", null);
        // The opt-out URL comes back through the callback, which prints it.
        tracker.GetOptOutUrl(url => System.Console.WriteLine("opt-out url: " + url));
        tracker.OptOutTracking();
        tracker.EndSession();
    }
}
