using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Внешние данные о заказе
    /// </summary>
    public class OrderExternalData<T>
    {
        #region Public - Properties

        /// <summary>
        /// Serialized under the "data" key, so the stored JSON has the shape {"data": ...} whatever
        /// T is.
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; set; }

        #endregion Public - Properties
    }
}
