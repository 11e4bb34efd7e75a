/*
 * Checks a promocode with the SailPlay promocode search, optionally for a guest identified by
 * phone. It reports a PromocodeStatus and posts a matching message to the host's error or
 * notification messages. CheckPromocode returns only Applied, NotFound or NotAvailable, never
 * Default.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Interfaces;
using System.Linq;

namespace Plugin.SailPlay.App.Helpers
{
    public static class PromocodeHelper
    {
        #region Enums

        public enum PromocodeStatus
        {
            Applied,
            NotFound,
            NotAvailable,
            Default
        }

        #endregion Enums

        #region Public - Methods

        public static PromocodeStatus CheckPromocode(string promocodeString, string phone = null)
        {
            // The phone is sent as the PhoneNumber user id even when it is null.
            var responce = PluginContext.PromocodeClient.SearchPromocode(promocodeString, new System.Collections.Generic.KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.PhoneNumber, phone));

            // A null response or HTTP 404 gives NotFound with no message, unlike the not-Ok branch
            // below, which shows an error.
            if (responce != null && responce.StatusCode != System.Net.HttpStatusCode.NotFound)
            {
                var data = responce.Data;

                if (data == null || data.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_was_not_found"));

                    return PromocodeStatus.NotFound;
                }
                else
                {
                    // The match ignores case, so input "abc1" matches a returned "ABC1". If the
                    // search returns codes but none equals the input, the result is NotFound with
                    // no message.
                    var promocode = data.Promocodes.FirstOrDefault(item => item.Number.Equals(promocodeString, System.StringComparison.OrdinalIgnoreCase));

                    if (promocode is null)
                    {
                        return PromocodeStatus.NotFound;
                    }

                    // A code that exists but has CanBeApplied false is reported as NotAvailable
                    // with an error message.
                    if (!promocode.CanBeApplied)
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_not_available_for_use"));

                        return PromocodeStatus.NotAvailable;
                    }

                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_promo_code_has_been_successfully_applied"));

                    return PromocodeStatus.Applied;
                }
            }

            return PromocodeStatus.NotFound;
        }

        #endregion Public - Methods
    }
}
