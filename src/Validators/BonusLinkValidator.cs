using System;
using Clients.MtsPremium.Helpers;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// A partner programme bonus link: one that a Guid can be taken from.
    /// </summary>
    public class BonusLinkValidator : StringValidator
    {
        public BonusLinkValidator()
        {
            RuleFor(link => link).Must(link => BonusLinkHelper.GetGuidFromLink(link) != Guid.Empty);
        }
    }
}
