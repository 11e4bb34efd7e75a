/*
 * Gives each validator a table of inputs and compares IsValid with the expected result, covering
 * prefix, length, characters, and empty or null input.
 */
using Plugin.SailPlay.App.Validators;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class ValidatorTests
    {
        [Theory]
        [InlineData("79001234567", true)]
        [InlineData("+79001234567", true)]
        [InlineData("89001234567", false)]
        [InlineData("7900123456", false)]
        [InlineData("790012345678", false)]
        [InlineData(null, false)]
        public void PhoneIsElevenDigitsStartingWithSeven(string phone, bool isValid)
        {
            Assert.Equal(isValid, new PhoneValidator().Validate(phone).IsValid);
        }

        [Theory]
        [InlineData("1234567890", true)]
        [InlineData("12a4", false)]
        [InlineData("", false)]
        public void CardNumberIsDigitsOnly(string cardNumber, bool isValid)
        {
            Assert.Equal(isValid, new CardNumberValidator().Validate(cardNumber).IsValid);
        }

        [Theory]
        [InlineData("https://premium.mts.example/bonus/3f2504e0-4f89-11d3-9a0c-0305e82c3301", true)]
        [InlineData("https://premium.mts.example/bonus/", false)]
        [InlineData("3f2504e0-4f89-11d3-9a0c-0305e82c3301", false)]
        public void BonusLinkEndsWithAGuid(string link, bool isValid)
        {
            Assert.Equal(isValid, new BonusLinkValidator().Validate(link).IsValid);
        }

        [Fact]
        public void PromocodeIsOneTheServiceKnows()
        {
            // Only the promocode check runs inside a fixture, because the codes are checked
            // against the service.
            using var fixture = new PluginFixture();

            Assert.True(new PromocodeValidator(null).Validate("sale10").IsValid);
            // A phone is optional: sale10 passes with null, and OLD2025 passes with the fixture's
            // phone.
            Assert.True(new PromocodeValidator(PluginFixture.Phone).Validate("OLD2025").IsValid);
            Assert.False(new PromocodeValidator(PluginFixture.Phone).Validate("NOPE").IsValid);
            Assert.False(new PromocodeValidator(null).Validate("").IsValid);
        }
    }
}
