using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderProductExtensions
    {
        /// <summary>
        /// Adds one of the product the loyalty service suggests to the order and returns the order
        /// as it is after the edit; an unknown product adds nothing.
        /// </summary>
        public static IOrder AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService = null)
        {
            var service = operationService.OrDefault();
            var product = service.TryGetProductById(productId);

            if (product == null)
            {
                Log.Warning("Product {ProductId} is not found, nothing is added to order {OrderNum}", productId, order.Number);
                return order;
            }

            service.TryEdit((os, credentials) => os.AddOrderProductItem(1, product, order, credentials));

            return service.GetOrderById(order.Id);
        }
    }
}
