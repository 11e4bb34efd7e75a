/*
 * Display model of a product, built from the host's product data by Parse. Parse copies the id as
 * a string, the name, the price and the name of the default size. It sets a localized stop-list
 * prefix when selling the product is restricted. Parse returns null when the id is unknown or any
 * error occurs while reading the product.
 */
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using System;

namespace Plugin.SailPlay.App.Models
{
    public class Product
    {
        #region Public - Properties

        public string Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public string Prefix { get; set; }

        public string Size { get; set; }

        #endregion Public - Properties

        #region Public - Method (Methods)

        /// <summary>
        /// Создать модель блюда
        /// </summary>
        public static Product Parse(Guid productId)
        {
            try
            {
                // An unknown id gives null from the host, and the method then falls through to
                // return null.
                var product = PluginContext.Operations.TryGetProductById(productId);

                if (product != null)
                {
                    var productPrefix = string.Empty;

                    // The prefix stays empty unless the host reports the product as restricted
                    // from sale.
                    if (PluginContext.Operations.IsProductSellingRestricted(product))
                    {
                        productPrefix = Helpers.CultureHelper.GetCultureString("string_stop_list");
                    }

                    return new Product()
                    {
                        Id = product.Id.ToString(),
                        Name = product.Name,
                        Price = product.Price,
                        Prefix = productPrefix,
                        Size = product.Scale.DefaultSize.Name
                    };
                }
            }
            catch (Exception e)
            {
                // Any exception while reading the product is logged, and the method returns null,
                // the same as for an unknown id.
                Serilog.Log.Error(e, e.Message);
            }

            return null;
        }

        #endregion Public - Method (Methods)
    }
}
