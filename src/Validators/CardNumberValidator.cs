using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// A card number: digits only. A phone without "+" passes too, so callers check the phone
    /// first.
    /// </summary>
    public class CardNumberValidator : StringValidator
    {
        public CardNumberValidator()
        {
            RuleFor(cardNumber => cardNumber).Matches(@"^\d+$");
        }
    }
}
