/*
 * Drives the plug-in through host events and checks what it does to orders and to the SailPlay and
 * MTS Premium services. Each test builds a fixture and then a SailPlayPlugin. The using
 * declarations dispose them in reverse order, so the plug-in is torn down before the fixture
 * resets the module and deletes its directory. The cases cover payments on the payment screen,
 * sale and storno cheques, premium reports on close, config reload on a new cafe session, and
 * barcodes that no rule handles.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Enum;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class HandlerTests
    {
        [Fact]
        public void PaymentScreenSetsBothSailPlayPaymentsOnceWithTheCalculatedSums()
        {
            using var fixture = new PluginFixture();
            using var plugin = new SailPlayPlugin();
            var order = CheckedInOrder(fixture);

            // Navigating twice must not add a second pair of payments; the dictionary below would
            // also throw on a duplicate payment system key.
            fixture.Host.NavigateToPaymentScreen(order);
            fixture.Host.NavigateToPaymentScreen(order);

            var payments = order.Payments.ToDictionary(item => item.Type.PaymentSystemKey);
            Assert.Equal(2, payments.Count);
            // The fixture order totals 700 (two at 200 plus one at 300); the test expects 70 as
            // the promocode discount and 100 as the points set on the order.
            Assert.Equal(70m, payments[Consts.SailPlayDiscountSystemKey].Sum);
            Assert.Equal(100m, payments[Consts.SailPlaySystemKey].Sum);
            Assert.All(payments.Values, item => Assert.Contains(PluginFixture.Phone, item.CustomData));
        }

        [Fact]
        public void SaleChequeSendsThePurchaseAndItsStornoReturnsIt()
        {
            using var fixture = new PluginFixture();
            using var plugin = new SailPlayPlugin();
            var service = SailPlayService.For(fixture.SailPlayData);
            var order = CheckedInOrder(fixture);
            fixture.Host.NavigateToPaymentScreen(order);

            fixture.Host.PrintCheque(order, false);
            // An order with no check-in data is printed as well and must not add a purchase.
            fixture.Host.PrintCheque(fixture.CreateOrder(), false);

            var purchase = Assert.Single(service.Purchases);
            Assert.Equal(("SALE10", 100, 26), (purchase.Promocode, purchase.PointsWrittenOff, purchase.PointsAccrued));
            // 300 starting points, minus 100 written off, plus 26 accrued, gives 226.
            Assert.Equal(226, GuestPoints());

            // Passing true prints the storno cheque, which marks the same purchase returned and
            // restores the 300 points.
            fixture.Host.PrintCheque(order, true);

            Assert.True(Assert.Single(service.Purchases).Returned);
            Assert.Equal(300, GuestPoints());
        }

        [Fact]
        public void ClosedPremiumOrderIsReportedOnce()
        {
            using var fixture = new PluginFixture();
            using var plugin = new SailPlayPlugin();
            var premiumOrder = fixture.CreateOrder().SetPremiumStatus(PremiumStatus.Success);
            var failedOrder = fixture.CreateOrder().SetPremiumStatus(PremiumStatus.Failed);

            fixture.Host.CloseOrder(premiumOrder);
            fixture.Host.CloseOrder(premiumOrder);
            // Closing the same order twice sends one report, and an order whose premium status is
            // Failed sends none.
            fixture.Host.CloseOrder(failedOrder);

            var report = Assert.Single(PremiumService.For(fixture.MtsData).Reports);
            Assert.Equal(("cafe-1", premiumOrder.Id.ToString(), 700m), (report.LocationId, report.Order.OrderId, report.Order.Sum));
            Assert.True(premiumOrder.IsSendedToMts());
        }

        [Fact]
        public void NewCafeSessionReadsChangedSettings()
        {
            using var fixture = new PluginFixture(config => config.PinCode = 1234);
            using var plugin = new SailPlayPlugin();
            Assert.Equal(1234, PluginContext.Config.PinCode);
            var changed = PluginConfig.Default;
            changed.SailPlayServer = fixture.SailPlayData;
            changed.PinCode = 4321;
            fixture.WritePluginConfig(changed);

            // Writing the file alone does not change the loaded config; only opening a cafe
            // session rereads it.
            Assert.Equal(1234, PluginContext.Config.PinCode);
            fixture.Host.OpenCafeSession();

            Assert.Equal(4321, PluginContext.Config.PinCode);
        }

        [Fact]
        public void CodeThatNoRuleTakesIsLeftToTheHost()
        {
            using var fixture = new PluginFixture();
            using var plugin = new SailPlayPlugin();
            var order = fixture.CreateOrder();

            // False means the plug-in did not take the scan, and no promocode is stored on the
            // order.
            Assert.False(fixture.Host.ScanBarcode(order, "XYZ-0000\n"));
            Assert.Equal(string.Empty, order.GetPromocodeData());
        }

        private static IOrder CheckedInOrder(PluginFixture fixture)
        {
            return fixture.CreateOrder()
                .SetCheckinData(new CheckinData { UserPhone = PluginFixture.Phone })
                .SetPromocodeData("SALE10")
                .SetPointsData(100);
        }

        private static int GuestPoints()
            => PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, PluginFixture.Phone)).Data.Points;
    }
}
