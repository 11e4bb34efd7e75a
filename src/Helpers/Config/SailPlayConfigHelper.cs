/*
 * Extension that copies the SailPlay connection settings from the plugin config into the client's
 * SailPlayConfig. The numeric pin code and the store department id and key become strings.
 */
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Interfaces;

namespace Plugin.SailPlay.App.Helpers.Config
{
    internal static class SailPlayConfigHelper
    {
        #region Public - Methods

        public static SailPlayConfig ToSailPlayConfig(this IPluginConfig config)
        {
            // Number fields go through int.ToString, so an unset value of 0 is sent as "0".
            return new SailPlayConfig()
            {
                PinCode = config.PinCode.ToString(),
                Server = config.SailPlayServer,
                StoreDepartmentId = config.StoreDepartmentId.ToString(),
                StoreDepartmentKey = config.StoreDepartmentKey.ToString(),
            };
        }

        #endregion Public - Methods
    }
}
