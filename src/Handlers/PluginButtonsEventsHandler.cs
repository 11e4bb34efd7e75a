/*
 * Registers the plug-in's buttons with the host and keeps each registration so that Dispose
 * removes them all together. The order screen button opens the action selector for that order. The
 * plug-ins menu gets a new card button and, when MTS Premium is enabled in the settings at
 * construction, a settings button guarded by the administrator PIN. Each click handler logs its
 * own exceptions instead of letting them reach the host.
 */
using System;
using System.Collections.Generic;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Plugin.SailPlay.App.Wpf.Views.Config;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// The plug-in's buttons: SailPlay on the order screen, and in the plug-ins menu the MTS Premium
    /// settings (only while the programme is on) and a new card.
    /// </summary>
    public sealed class PluginButtonsEventsHandler : IDisposable
    {
        private const string OrderButtonCaption = "SailPlay";
        private const string MtsPremiumSettingsButtonCaption = "MTS Premium";
        private const string NewCardButtonCaption = "SailPlay: new card";

        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        public PluginButtonsEventsHandler()
        {
            _subscriptions.Add(PluginContext.Integration.AddButtonOnOrderEditScreen(OrderButtonCaption, OnOrderButtonClick));

            // Read once here: turning the setting on or off later adds or removes nothing until a
            // new handler is built.
            if (PluginContext.Config.EnabledMtsPremium)
            {
                _subscriptions.Add(PluginContext.Integration.AddButtonOnPluginsMenu(MtsPremiumSettingsButtonCaption, OnMtsPremiumSettingsButtonClick));
            }

            _subscriptions.Add(PluginContext.Integration.AddButtonOnPluginsMenu(NewCardButtonCaption, OnNewCardButtonClick));
        }

        private void OnOrderButtonClick(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(order.Id, viewManager, null, operationService));
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to open the action selector: {ErrorMessage}", e.Message);
            }
        }

        /// <summary>
        /// The settings open only after the administrator's PIN; a cancelled keyboard does nothing.
        /// </summary>
        private void OnMtsPremiumSettingsButtonClick(IViewManager viewManager)
        {
            try
            {
                var pin = viewManager.ShowKeyboard(CultureHelper.GetCultureString("string_enter_administrator_pin"), string.Empty, false, 10, false, true);

                if (pin == null)
                {
                    return;
                }

                // Compared as text against the setting's ToString form, so the typed value must
                // match that text exactly.
                if (pin != PluginContext.Config.PinCode.ToString())
                {
                    viewManager.ShowClosePopup(string.Empty, CultureHelper.GetCultureString("string_invalid_administrator_pin"));
                    return;
                }

                PluginContext.ViewSession.ShowView(() => MtsPremiumConfiguratorView.Generator(viewManager));
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to open the MTS Premium settings: {ErrorMessage}", e.Message);
            }
        }

        private void OnNewCardButtonClick(IViewManager viewManager)
        {
            try
            {
                // Opened with no order, since a plug-ins menu click gives the handler none.
                PluginContext.ViewSession.ShowView(() => NewCardView.Generator(null, viewManager, null));
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to open the new card screen: {ErrorMessage}", e.Message);
            }
        }

        public void Dispose()
        {
            // The null-conditional call skips any registration that is null; clearing the list
            // keeps a second Dispose from disposing them again.
            _subscriptions.ForEach(subscription => subscription?.Dispose());
            _subscriptions.Clear();
        }
    }
}
