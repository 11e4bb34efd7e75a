using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// A promo code that the loyalty service knows for the guest's phone (or for no guest, with a
    /// null phone).
    /// </summary>
    public class PromocodeValidator : StringValidator
    {
        public PromocodeValidator(string phone)
        {
            RuleFor(promocode => promocode).NotEmpty().Must(promocode => IsKnown(promocode, phone));
        }

        private static bool IsKnown(string promocode, string phone)
        {
            var responce = PluginContext.PromocodeClient.SearchPromocode(promocode, new KeyValuePair<UserIdParam, object>(UserIdParam.PhoneNumber, phone));

            return responce?.IsSuccessful == true
                && responce.Data?.Status == ResponceStatus.Ok
                && responce.Data.Promocodes.Any(item => item.Number.Equals(promocode, StringComparison.OrdinalIgnoreCase));
        }
    }
}
