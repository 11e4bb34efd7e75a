/*
 * Stores and reads an order's MTS premium status as external data under one key, through the
 * shared TrySetExternalData and GetExternalData helpers.
 */
using Clients.MtsPremium.Enum;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    public static class OrderMtsPremiumStatusExtensions
    {
        private const string PremiumStatusKey = "PremiumStatusData";

        public static IOrder SetPremiumStatus(this IOrder order, PremiumStatus status, IOperationService operationService = null)
        {
            // The operation service is passed through as given, null included.
            return TrySetExternalData(order, PremiumStatusKey, status, operationService);
        }

        public static PremiumStatus GetPremiumStatus(this IOrder order)
        {
            // A null result becomes default(PremiumStatus), the enum's zero value.
            return GetExternalData<PremiumStatus?>(order, PremiumStatusKey) ?? default;
        }
    }
}
