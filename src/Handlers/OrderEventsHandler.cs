/*
 * Reports each closed order whose guest's bonus link ended in success to MTS Premium, then marks
 * the order as sent so a later close event for it sends nothing. A refused or failed report leaves
 * the mark unset and is only logged, so a later close event of the same order tries again.
 */
using System;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// A closed order of a guest whose bonus link was accepted is reported to MTS Premium, once.
    /// </summary>
    public sealed class OrderEventsHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public OrderEventsHandler()
        {
            _subscription = PluginContext.Notifications.SubscribeOnOrderClosed(OnOrderClosed);
        }

        private void OnOrderClosed(IOrder order)
        {
            try
            {
                if (order.GetPremiumStatus() != PremiumStatus.Success || order.IsSendedToMts())
                {
                    return;
                }

                // CloseTime is the terminal's local clock at the moment the event is handled.
                var response = PluginContext.PremiumClient.SendOrder(new OrderReport()
                {
                    OrderId = order.Id.ToString(),
                    Number = order.Number,
                    Sum = order.ResultSum,
                    CloseTime = DateTime.Now
                });

                if (!response.IsSuccessful)
                {
                    Log.Error("MTS Premium refused order {OrderNum}: {StatusCode} {ErrorMessage}", order.Number, response.StatusCode, response.ErrorMessage);
                    return;
                }

                // Marked only after a successful answer; this mark is what stops a second report
                // of the same order.
                order.AsSendedToMts();
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to report order {OrderNum} to MTS Premium: {ErrorMessage}", order.Number, e.Message);
            }
        }

        public void Dispose() => _subscription?.Dispose();
    }
}
