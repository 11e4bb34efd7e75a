/*
 * Keeps a per-order flag, stored as order external data under one key, recording whether the order
 * was sent to MTS.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    public static class OrderSendedToMtsDataExtensions
    {
        private const string SendedToMtsKey = "SendedToMtsData";

        public static bool IsSendedToMts(this IOrder order)
        {
            // A null result reads as false.
            return GetExternalData<bool?>(order, SendedToMtsKey) ?? default;
        }

        public static IOrder AsSendedToMts(this IOrder order, IOperationService operationService = null)
        {
            // AsSendedToMts writes true and AsUnsendedToMts writes false under the same key, so
            // the last call wins.
            return TrySetExternalData(order, SendedToMtsKey, true, operationService);
        }

        public static IOrder AsUnsendedToMts(this IOrder order, IOperationService operationService = null)
        {
            return TrySetExternalData(order, SendedToMtsKey, false, operationService);
        }
    }
}
