/*
 * Checks the order extension methods that store SailPlay and MTS Premium data on an order, the
 * points calculation they feed, and adding a preference product. The Set methods chain and return
 * the same order, and the Clear and AsUnsended methods undo them. Data put on one order does not
 * show on another order created alongside it.
 */
using Clients.MtsPremium.Enum;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class OrderDataTests
    {
        [Fact]
        public void OrderDataIsSetReadBackAndCleared()
        {
            using var fixture = new PluginFixture();
            var order = fixture.CreateOrder();
            var untouched = fixture.CreateOrder();

            var edited = order
                .SetCheckinData(new CheckinData { UserPhone = PluginFixture.Phone, OriginId = PluginFixture.Card, TotalPoints = 300 })
                .SetPromocodeData("SALE10")
                .SetPointsData(50)
                .SetPremiumStatus(PremiumStatus.Success)
                .AsSendedToMts();

            Assert.Equal(order.Id, edited.Id);
            Assert.Equal(PluginFixture.Phone, order.GetCheckinData().UserPhone);
            Assert.Equal(300, order.GetCheckinData().TotalPoints);
            Assert.Equal("SALE10", order.GetPromocodeData());
            Assert.Equal(50, order.GetPointsData());
            Assert.Equal(PremiumStatus.Success, order.GetPremiumStatus());
            Assert.True(order.IsSendedToMts());

            order.ClearPromocodeData().ClearCheckinData().AsUnsendedToMts();

            // A cleared promocode reads back as an empty string, while cleared check-in data reads
            // back as null.
            Assert.Equal(string.Empty, order.GetPromocodeData());
            Assert.Null(order.GetCheckinData());
            Assert.False(order.IsSendedToMts());
            // The untouched order shows the defaults: no premium status and zero points.
            Assert.Equal(PremiumStatus.None, untouched.GetPremiumStatus());
            Assert.Equal(0, untouched.GetPointsData());
        }

        [Fact]
        public void CalculationIsStoredOnTheOrderWithTheGuestsPointsLimit()
        {
            using var fixture = new PluginFixture();
            var order = fixture.CreateOrder()
                .SetCheckinData(new CheckinData { UserPhone = PluginFixture.Phone })
                .SetPromocodeData("SALE10")
                .SetPointsData(500);

            // MarketingActionCalc returns an order whose calculation data carries the cart; 500
            // points are requested, more than the guest holds.
            var calculated = order.MarketingActionCalc();

            var cart = calculated.GetMarketingActionCalcData().Cart;
            Assert.Equal(700m, cart.TotalPrice);
            Assert.Equal(70m, cart.TotalDiscount);
            // The guest has 300 points, under half of what is left to pay (315).
            Assert.Equal(300, cart.TotalDiscountPointsMaxForUser);
            // DiscountPoints is the requested 500 cut down to that limit.
            Assert.Equal(300, cart.DiscountPoints);
        }

        [Fact]
        public void AddedPreferenceProductIsOneOfAKnownProduct()
        {
            using var fixture = new PluginFixture();
            var order = fixture.Host.CreateOrder();

            // Guid.Empty is not a known product, so the second call adds nothing; the order starts
            // with no items because it comes straight from the host.
            order.AddSailPlayPreferenceProduct(PluginFixture.CheesecakeId).AddSailPlayPreferenceProduct(System.Guid.Empty);

            var item = Assert.Single(order.Items);
            Assert.Equal(PluginFixture.CheesecakeId, item.Product.Id);
            Assert.Equal(1m, item.Amount);
        }
    }
}
