/*
 * Checks that CheckinData.Parse turns the user data returned by the SailPlay user client into the
 * check-in model. The first test reads the guest by card number and parses with the default
 * arguments, which is expected to check the guest in at the service and fill every list the model
 * exposes. The second test reads the same guest by phone and passes false, which must leave the
 * service's check-in state as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Models;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class CheckinDataTests
    {
        [Fact]
        public void ParsedGuestIsCheckedInAndReadsTheirDataFromTheService()
        {
            using var fixture = new PluginFixture();
            var userData = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, PluginFixture.Card)).Data;

            var checkinData = CheckinData.Parse(userData);

            // IsCheckedIn is asked by phone although the lookup went by card, so the check-in is
            // expected to be recorded under the guest's phone.
            Assert.True(SailPlayService.For(fixture.SailPlayData).IsCheckedIn(PluginFixture.Phone));
            Assert.Equal(PluginFixture.Card, checkinData.OriginId);
            Assert.Equal("Ivan", checkinData.FirstName);
            Assert.Equal(300, checkinData.TotalPoints);

            Assert.Equal(new[] { "Coffee club" }, checkinData.GetTags());
            var subscription = Assert.Single(checkinData.GetSubscriptions());
            Assert.Equal("Coffee club", subscription.Name);
            Assert.Equal(new DateTimeOffset(2026, 12, 31, 0, 0, 0, TimeSpan.FromHours(3)), subscription.EndTime);
            Assert.Equal(new[] { "10% off lunch on weekdays" }, checkinData.GetPersonalActions().Select(item => item.Description));
            Assert.Equal(2, Assert.Single(checkinData.GetPrivilege()).Count);

            var order = Assert.Single(checkinData.GetOrdersHistory());
            Assert.Equal(("41", "20.11.2026", "13:05"), (order.OrderNum, order.Date, order.Time));
            // Newest first, each with the balance after it.
            var points = checkinData.GetPointsHistory().ToList();
            // The balances chain together: the older entry adds 47 to reach 47, and the newer adds
            // 253 to reach 300, which matches TotalPoints.
            Assert.Equal(new int?[] { 253, 47 }, points.Select(item => item.DeltaPoints));
            Assert.Equal(new int?[] { 300, 47 }, points.Select(item => item.CurrentPointBalance));

            // The unknown product id is dropped.
            Assert.Equal(new[] { "Cappuccino" }, checkinData.GetFavoriteProducts().Select(item => item.Name));
            Assert.Equal(new[] { "Cheesecake" }, checkinData.GetRecommendationProducts().Select(item => item.Name));
        }

        [Fact]
        public void ParseWithoutCheckinLeavesTheServiceAlone()
        {
            using var fixture = new PluginFixture();
            var userData = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, PluginFixture.Phone)).Data;

            // The parsed result is discarded; only the effect on the service is checked.
            CheckinData.Parse(userData, false);

            Assert.False(SailPlayService.For(fixture.SailPlayData).IsCheckedIn(PluginFixture.Phone));
        }
    }
}
