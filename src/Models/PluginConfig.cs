using Plugin.SailPlay.App.Interfaces;
using System.Xml.Serialization;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Конфиг плагина для Sail Play
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        #region Public - Properties (Fields)

        /// <summary>
        /// Расширенное журналирование
        /// </summary>
        [XmlElement]
        public bool IsEnabledExtendedLogging { get; set; } = true;

        /// <summary>
        /// Сервер обновлений
        /// </summary>
        [XmlElement]
        public string UpdateServer { get; set; }

        /// <summary>
        /// Сервер Sail Play
        /// </summary>
        [XmlElement]
        public string SailPlayServer { get; set; }

        /// <summary>
        /// Ключ отдела магазина
        /// </summary>
        [XmlElement]
        public int StoreDepartmentKey { get; set; }

        /// <summary>
        /// Id отдела магазина
        /// </summary>
        [XmlElement]
        public int StoreDepartmentId { get; set; }

        /// <summary>
        /// Пин код администратора для открытия настроек плагина
        /// </summary>
        [XmlElement]
        public int PinCode { get; set; }

        /// <summary>
        /// Включен ли списание бонуса
        /// </summary>
        [XmlElement]
        public bool EnabledBonusWriteOff { get; set; } = true;

        /// <summary>
        /// Включен ли обработчик документа
        /// </summary>
        [XmlElement]
        public bool EnabledChequeProcessor { get; set; } = true;

        /// <summary>
        /// Интеграция с МТС PREMIUM
        /// </summary>
        [XmlElement]
        public bool EnabledMtsPremium { get; set; } = true;

        /// <summary>
        /// Builds a new instance on every access, so callers may change the result without
        /// affecting later reads. EnabledBonusWriteOff is false here, while a config created with
        /// new PluginConfig() gets true from the property initializer. PinCode, StoreDepartmentId
        /// and StoreDepartmentKey start at 0 and must be filled in before use.
        /// </summary>
        public static PluginConfig Default
            => new PluginConfig()
            {
                UpdateServer = "https://plugin.updates.example",

                IsEnabledExtendedLogging = true,
                EnabledBonusWriteOff = false,
                EnabledMtsPremium = true,
                EnabledChequeProcessor = true,

                SailPlayServer = "https://sailplay.ru",

                PinCode = 0,
                StoreDepartmentId = 0,
                StoreDepartmentKey = 0,
            };

        #endregion Public - Properties (Fields)
    }
}
