using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order
{
    /// <summary>
    /// Values kept on an order as external data, each as the JSON of an OrderExternalData.
    /// </summary>
    public static class OrderExternalDataExtensions
    {
        /// <summary>
        /// Writes the value under the key and returns the order as it is after the edit; a failed
        /// edit leaves the order as it was.
        /// </summary>
        public static IOrder TrySetExternalData<T>(IOrder order, string key, T value, IOperationService operationService = null)
        {
            var json = new OrderExternalData<T>() { Data = value }.ToJson();

            operationService.TryEdit((service, credentials) => service.AddOrderExternalData(key, json, order, credentials));

            return operationService.OrDefault().GetOrderById(order.Id);
        }

        /// <summary>
        /// The value kept under the key, or the type's default when there is none.
        /// </summary>
        public static T GetExternalData<T>(IOrder order, string key)
        {
            var json = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key);

            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }

            var externalData = json.FromJson<OrderExternalData<T>>();

            return externalData == null ? default : externalData.Data;
        }
    }
}
