/*
 * Backs an action-selector window by showing guest and promocode text from the order's model and
 * offering commands that forward to the model's navigation methods. The check-in, promocode and
 * to-order commands also record which of them was pressed. They store it in the shared plugin
 * cache under the order id, so the value outlives this view model for thirty seconds.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class ActionSelectorViewModel : BaseViewModel
    {
        public enum ActionSelectorButton
        {
            Checkin,
            Promocode,
            ToOrder
        }

        /// <summary>
        /// The value lives in PluginContext.AppCache under the order id string, so any instance for
        /// the same order reads the same entry. Each write restarts a 30-second absolute expiry.
        /// </summary>
        public ActionSelectorButton? LastPressedButton
        {
            get => PluginContext.AppCache.Get<ActionSelectorButton?>(Model?.OrderId.ToString());
            set => PluginContext.AppCache.Add(Model?.OrderId.ToString(), value, new Microsoft.Extensions.Caching.Memory.MemoryCacheEntryOptions()
            {
                AbsoluteExpiration = System.DateTimeOffset.Now.AddSeconds(30)
            });
        }

        /// <summary>
        /// This is null when no base model is set or the model is not an ActionSelectorModel, which
        /// is why the getters below check for it.
        /// </summary>
        public ActionSelectorModel Model => base.Model as ActionSelectorModel;

        /// <summary>
        /// The check-in phone wins and the origin id is the fallback when the phone is blank. The
        /// result is "???" when the model or check-in data is missing, or when both values are
        /// blank.
        /// </summary>
        public string GuestId
        {
            get
            {
                if (Model is null)
                {
                    return "???";
                }

                if (Model.OrderCheckinData is null)
                {
                    return "???";
                }

                if (string.IsNullOrWhiteSpace(Model.OrderCheckinData.UserPhone))
                {
                    if (string.IsNullOrWhiteSpace(Model.OrderCheckinData.OriginId))
                    {
                        return "???";
                    }

                    return Model.OrderCheckinData.OriginId;
                }

                return Model.OrderCheckinData.UserPhone;
            }
        }

        /// <summary>
        /// A blank promocode counts as missing, so "  " shows "???" just as a null model does.
        /// </summary>
        public string Promocode
        {
            get
            {
                if (Model is null)
                {
                    return "???";
                }

                if (string.IsNullOrWhiteSpace(Model.OrderPromocode))
                {
                    return "???";
                }

                return Model.OrderPromocode;
            }
        }

        public bool IsEmptyViewManager => Model?.ViewManager is null;

        public bool EnabledMtsPremium => PluginContext.Config.EnabledMtsPremium;

        #region Commands

        /// <summary>
        /// Each command property builds a new RelayCommand on every read and calls Model without a
        /// null check.
        /// </summary>
        public RelayCommand GuestRegistrationCommand => new(_ => { Model.GoToRegistrationPopUp(); });

        public RelayCommand NewCardCommand => new(_ => { Model.GoToNewCardPopUp(); });

        public RelayCommand CheckinCommand => new(_ =>
        {
            Model.GoToCheckInPopUp();
            SetLastPressedButton(ActionSelectorButton.Checkin);
        });

        public RelayCommand PromocodeCommand => new(_ =>
        {
            Model.GoToPromocodePopUp();
            SetLastPressedButton(ActionSelectorButton.Promocode);
        });

        public RelayCommand MtsBonusCommand => new(_ => { Model.GoToMtsBonusPopUp(); });

        public RelayCommand ToOrderCommand => new(_ =>
        {
            Model.ToOrder();
            SetLastPressedButton(ActionSelectorButton.ToOrder);
        });

        public RelayCommand CloseCommand => new(_ => { Model.Close(); });

        #endregion Commands

        /// <summary>
        /// Going through the property setter rewrites the cache entry and restarts its expiry.
        /// </summary>
        private void SetLastPressedButton(ActionSelectorButton button) => LastPressedButton = button;
    }
}
