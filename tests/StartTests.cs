/*
 * Builds SailPlayPlugin against the fixture's host and checks that it registers with the host and
 * that Dispose removes each registration again. The theory runs once with the cheque processor
 * enabled and once without.
 */
using System.Linq;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartRegistersWithTheHostAndDisposeUndoesIt(bool enabledChequeProcessor)
        {
            using var fixture = new PluginFixture(config => config.EnabledChequeProcessor = enabledChequeProcessor);

            var plugin = new SailPlayPlugin();

            // Both payment systems appear in this order, and only the cheque processor depends on
            // the setting.
            Assert.Equal(new[] { Consts.SailPlaySystemKey, Consts.SailPlayDiscountSystemKey }, fixture.Host.PaymentSystems.Select(item => item.PaymentSystemKey));
            Assert.Equal(enabledChequeProcessor ? 1 : 0, fixture.Host.ChequeTaskProcessors.Count);
            Assert.Single(fixture.Host.OrderButtons);
            Assert.Equal(2, fixture.Host.MenuButtons.Count);
            Assert.Equal(4, fixture.Host.SubscriptionCount);
            Assert.Contains(fixture.Host.LogLines, line => line.Contains("Starting..."));

            plugin.Dispose();

            Assert.Empty(fixture.Host.PaymentSystems);
            Assert.Empty(fixture.Host.ChequeTaskProcessors);
            Assert.Empty(fixture.Host.OrderButtons);
            Assert.Empty(fixture.Host.MenuButtons);
            // A count of zero means all four subscriptions were undone.
            Assert.Equal(0, fixture.Host.SubscriptionCount);
        }
    }
}
