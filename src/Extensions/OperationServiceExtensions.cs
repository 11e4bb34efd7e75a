using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// The edit helpers the order extensions share.
    /// </summary>
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The given operation service, or the plug-in's own when none is given.
        /// </summary>
        public static IOperationService OrDefault(this IOperationService operationService)
            => operationService ?? PluginContext.Operations;

        /// <summary>
        /// Runs an edit of an order with the plug-in's credentials; a failed edit is logged and
        /// gives false.
        /// </summary>
        public static bool TryEdit(this IOperationService operationService, Action<IOperationService, ICredentials> edit)
        {
            try
            {
                var service = operationService.OrDefault();
                edit(service, PluginContext.Credentials);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to edit the order: {ErrorMessage}", e.Message);
                return false;
            }
        }
    }
}
