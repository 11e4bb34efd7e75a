using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// A Russian mobile phone: 11 digits starting with 7, with an optional leading "+".
    /// </summary>
    public class PhoneValidator : StringValidator
    {
        public PhoneValidator()
        {
            RuleFor(phone => phone).Matches(@"^\+?7\d{10}$");
        }
    }
}
