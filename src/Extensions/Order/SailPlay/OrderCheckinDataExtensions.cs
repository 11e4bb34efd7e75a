/*
 * Keeps the guest checked in on an order as external data under one key, through the shared
 * external data helpers; each setter returns the order as read back after the edit, and an edit
 * that fails leaves the order unchanged.
 */
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// The guest checked in on an order.
    /// </summary>
    public static class OrderCheckinDataExtensions
    {
        private const string CheckinDataKey = "SailPlayCheckinData";

        public static CheckinData GetCheckinData(this IOrder order)
        {
            return GetExternalData<CheckinData>(order, CheckinDataKey);
        }

        public static IOrder SetCheckinData(this IOrder order, CheckinData checkinData, IOperationService operationService = null)
        {
            return TrySetExternalData(order, CheckinDataKey, checkinData, operationService);
        }

        /// <summary>
        /// Writes null rather than removing the key, so GetCheckinData then gives null, just as for
        /// an order never checked in.
        /// </summary>
        public static IOrder ClearCheckinData(this IOrder order, IOperationService operationService = null)
        {
            return TrySetExternalData<CheckinData>(order, CheckinDataKey, null, operationService);
        }
    }
}
