// Plays the host for the plug-in: sets up the stand-in host with a configs directory (settings
// pointing at the stand-in services' data) and a few products, starts the plug-in, raises the host's
// events on an order, prints what the plug-in did, and stops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Models;
using Clients.MtsPremium.Clients;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Params;
using Plugin.SailPlay;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Host;

var configsDirectory = Path.Combine(Path.GetTempPath(), "sailplay-example", Guid.NewGuid().ToString("N"));
Directory.CreateDirectory(configsDirectory);
var sailPlayData = Path.Combine(AppContext.BaseDirectory, "data", "sailplay-data.json");
var mtsData = Path.Combine(AppContext.BaseDirectory, "data", "mts-data.json");

var config = PluginConfig.Default;
config.SailPlayServer = sailPlayData;
config.UpdateServer = "http://127.0.0.1:9/";
config.EnabledBonusWriteOff = true;
WriteXml("sail_play_plugin_config.xml", config);
WriteXml("mts_config.xml", new MtsConfig { Server = mtsData, AuthorizationToken = "cafe-1-token", LocationId = "cafe-1" });

var host = new FrontHost(configsDirectory).Install();
host.AddUser("plugin", Consts.IikoUserPin);
var cappuccino = host.AddProduct("Cappuccino", 200m, id: Guid.Parse("6f1c1a52-8b0e-4c55-9c36-3c6e2f0e6a01"));
var cheesecake = host.AddProduct("Cheesecake", 300m, id: Guid.Parse("6f1c1a52-8b0e-4c55-9c36-3c6e2f0e6a02"));

var plugin = new SailPlayPlugin();
Console.WriteLine($"payment systems: {string.Join(", ", host.PaymentSystems.Select(item => item.PaymentSystemName))}");
Console.WriteLine($"buttons: {string.Join(", ", host.OrderButtons.Concat(host.MenuButtons))}");

var order = host.CreateOrder((cappuccino, 2m), (cheesecake, 1m));
Console.WriteLine($"order #{order.Number}: {order.ResultSum}");

Console.WriteLine($"scan an unknown code: taken = {host.ScanBarcode(order, "XYZ-0000")}");

// The check-in, promo code and bonus link screens are WPF windows, which need Windows: here the
// example puts on the order what those screens would.
var guest = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, "79001234567")).Data;
order.SetCheckinData(CheckinData.Parse(guest)).SetPromocodeData("SALE10").SetPointsData(100).SetPremiumStatus(PremiumStatus.Success);
Console.WriteLine($"guest {guest.FirstName} {guest.LastName} checked in with {guest.Points} points, promo code SALE10, 100 points to write off");

host.NavigateToPaymentScreen(order);
foreach (var payment in host.GetOrderById(order.Id).Payments)
    Console.WriteLine($"payment {payment.Type.Name}: {payment.Sum}");

host.PrintCheque(order, false);
var purchase = SailPlayService.For(sailPlayData).Purchases.Last();
Console.WriteLine($"purchase sent: promo code {purchase.Promocode}, {purchase.PointsWrittenOff} points written off, {purchase.PointsAccrued} accrued");

host.CloseOrder(order);
Console.WriteLine($"orders reported to MTS Premium: {PremiumService.For(mtsData).Reports.Count}");

plugin.Dispose();
Console.WriteLine($"after stop: {host.PaymentSystems.Count} payment systems, {host.SubscriptionCount} subscriptions");
Console.WriteLine("plug-in log:");
foreach (var line in host.LogLines)
    Console.WriteLine($"  {line.Split('\n')[0]}");
Directory.Delete(configsDirectory, true);

void WriteXml<T>(string fileName, T value)
{
    using var writer = new StreamWriter(Path.Combine(configsDirectory, fileName));
    new XmlSerializer(typeof(T)).Serialize(writer, value);
}
