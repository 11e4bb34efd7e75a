using FluentValidation;
using FluentValidation.Results;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Base of the validators of entered and scanned text: a null text is not valid.
    /// </summary>
    public abstract class StringValidator : AbstractValidator<string>
    {
        protected override bool PreValidate(ValidationContext<string> context, ValidationResult result)
        {
            if (context.InstanceToValidate == null)
            {
                result.Errors.Add(new ValidationFailure(string.Empty, "The text is empty."));
                return false;
            }

            return true;
        }
    }
}
