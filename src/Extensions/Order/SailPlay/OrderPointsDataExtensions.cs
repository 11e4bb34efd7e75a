/*
 * Keeps the number of points the guest asked to write off on an order, as external data under one
 * key.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// The points the guest asked to write off for an order.
    /// </summary>
    public static class OrderPointsDataExtensions
    {
        private const string PointsDataKey = "SailPlayPointsData";

        public static int GetPointsData(this IOrder order)
        {
            // Read as a nullable int so that a missing or unreadable value gives null, which
            // becomes 0: an order with nothing set writes off no points.
            return GetExternalData<int?>(order, PointsDataKey) ?? 0;
        }

        public static IOrder SetPointsData(this IOrder order, int points, IOperationService operationService = null)
        {
            return TrySetExternalData(order, PointsDataKey, points, operationService);
        }
    }
}
