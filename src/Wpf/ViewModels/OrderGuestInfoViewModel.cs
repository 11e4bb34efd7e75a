/*
 * Presents a guest's details during an order: contact data, points and balance, promocode state,
 * product and action lists, order and points history, and privileges. Every property forwards to
 * an OrderGuestInfoModel and returns a neutral default such as 0, Hidden or Guid.Empty when none
 * is present, while setters write through without a null check. Section-select commands call the
 * model for guest info, order history, points history or privileges, each disabled while its own
 * section is already visible.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class OrderGuestInfoViewModel : BaseViewModel
    {

        public new OrderGuestInfoModel Model => base.Model as OrderGuestInfoModel;

        /// <summary>
        /// new Guid() is Guid.Empty, returned when there is no model.
        /// </summary>
        public Guid OrderId => Model?.OrderId ?? new Guid();
        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }
        public string Name
        {
            get => Model?.Name;
            set => Model.Name = value;
        }
        public string Tags
        {
            get => Model?.Tags;
            set => Model.Tags = value;
        }
        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }

        public int Points
        {
            get => Model?.Points ?? 0;
            set => Model.Points = value;
        }
        public int Balance
        {
            get => Model?.Balance ?? 0;
            set => Model.Balance = value;
        }
        public bool IsPointsActivated
        {
            get => Model?.IsPointsActivated ?? false;
            set => Model.IsPointsActivated = value;
        }
        public bool IsPromocodeActivated
        {
            get => Model?.IsPromocodeActivated ?? false;
            set => Model.IsPromocodeActivated = value;
        }

        /// <summary>
        /// Every visibility property falls back to Hidden rather than Collapsed, so without a model
        /// the areas still take layout space.
        /// </summary>
        public Visibility EnabledBonusWriteOff
        {
            get => Model?.EnabledBonusWriteOff ?? Visibility.Hidden;
            set => Model.EnabledBonusWriteOff = value;
        }
        public Visibility GuestInfoVisibility
        {
            get => Model?.GuestInfoVisibility ?? Visibility.Hidden;
            set => Model.GuestInfoVisibility = value;
        }
        public Visibility OrdersHistoryVisibility
        {
            get => Model?.OrdersHistoryVisibility ?? Visibility.Hidden;
            set => Model.OrdersHistoryVisibility = value;
        }
        public Visibility PointsHistoryVisibility
        {
            get => Model?.PointsHistoryVisibility ?? Visibility.Hidden;
            set => Model.PointsHistoryVisibility = value;
        }
        public Visibility PrivilegeVisibility
        {
            get => Model?.PrivilegeVisibility ?? Visibility.Hidden;
            set => Model.PrivilegeVisibility = value;
        }

        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => Model?.PromocodeStatus ?? PromocodeHelper.PromocodeStatus.Default;
            set => Model.PromocodeStatus = value;
        }
        public string PromocodeTitle
        {
            // The ?? also covers a model whose title is null, so the localized string_promocode
            // text replaces both a missing model and an unset title.
            get => Model?.PromocodeTitle ?? CultureHelper.GetCultureString("string_promocode");
            set => Model.PromocodeTitle = value;
        }

        /// <summary>
        /// Each Is...Empty flag is true for a null collection as well as an empty one, so a missing
        /// model also counts as empty; Count is never negative, so &lt;= 0 amounts to == 0. The
        /// flags are computed on each read, not stored.
        /// </summary>
        public bool IsFavoriteProductCollectionEmpty => FavoriteProductCollection == null || FavoriteProductCollection.Count <= 0;
        public bool IsBonusProductCollectionEmpty => BonusProductCollection == null || BonusProductCollection.Count <= 0;
        public bool IsRecommendationProductCollectionEmpty => RecommendationProductCollection == null || RecommendationProductCollection.Count <= 0;
        public bool IsPersonalActionCollectionEmpty => PersonalActionCollection == null || PersonalActionCollection.Count <= 0;

        public ObservableCollection<Product> FavoriteProductCollection
        {
            get => Model?.FavoriteProductCollection;
            set => Model.FavoriteProductCollection = value;
        }
        public ObservableCollection<Product> BonusProductCollection
        {
            get => Model?.BonusProductCollection;
            set => Model.BonusProductCollection = value;
        }
        public ObservableCollection<Product> RecommendationProductCollection
        {
            get => Model?.RecommendationProductCollection;
            set => Model.RecommendationProductCollection = value;
        }
        public ObservableCollection<MarketingAction> PersonalActionCollection
        {
            get => Model?.PersonalActionCollection;
            set => Model.PersonalActionCollection = value;
        }
        /// <summary>
        /// History, privilege and subscription collections are read-only here; only the model can
        /// replace them.
        /// </summary>
        public ObservableCollection<OrderHistory> OrdersHistoryView => Model?.OrdersHistoryView;
        public ObservableCollection<PointsHistory> PointsHistoryView => Model?.PointsHistoryView;
        public ObservableCollection<PrivilegeItem> PrivilegeItemCollection => Model?.PrivilegeItemCollection;
        public ObservableCollection<SubscriptionItem> SubscriptionItemCollection => Model?.SubscriptionItemCollection;
        /// <summary>
        /// Current page positions of the two histories, 0 without a model, moved by the model's Up
        /// and Down methods.
        /// </summary>
        public int OrdersHistoryIndexView => Model?.OrdersHistoryIndexView ?? 0;
        public int PointsHistoryIndexView => Model?.PointsHistoryIndexView ?? 0;

        /// <summary>
        /// Unlike the other commands, the method groups bind to the Model instance when this
        /// property is read, so it needs a non-null model; both methods take the command parameter
        /// as a string.
        /// </summary>
        public RelayCommand<String> AddProductCommand => new RelayCommand<string>(Model.AddProduct, Model.CanAddProduct);
        /// <summary>
        /// Each command property builds a new RelayCommand on every read.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(_ => { Model?.GoToBack(); });
        public RelayCommand ToOrderCommand => new RelayCommand(_ => { Model?.ToOrder(); });
        public RelayCommand PointsKeyboardCommand => new RelayCommand(_ => { Model?.ShowPointsKeyboard(); });
        public RelayCommand PromocodeKeyboardCommand => new RelayCommand(_ => { Model?.ShowPromocodeKeyboard(); });
        /// <summary>
        /// Points and promocode commands have no availability check of their own and do nothing
        /// without a model.
        /// </summary>
        public RelayCommand PointsActivateCommand => new RelayCommand(_ => { Model?.PointsActivate(); });
        public RelayCommand ClearPoints => new RelayCommand(_ => { Model?.ClearPoints(); });
        public RelayCommand PromocodeActivateCommand => new RelayCommand(_ => { Model?.PromocodeActivate(); });
        public RelayCommand RemovePromocode => new RelayCommand(_ => { Model?.RemovePromocode(); });
        /// <summary>
        /// Disabled while guest info is already Visible, so the open section cannot be reselected;
        /// the Hidden default keeps it enabled with no model, where it then does nothing.
        /// </summary>
        public RelayCommand GuestInfoSelectCommand => new RelayCommand(_ => { Model?.GuestInfoSelect(); }, _ => GuestInfoVisibility != Visibility.Visible);
        /// <summary>
        /// Up follows the model's IsLastOrdersHistoryView flag and Down its
        /// IsFirstOrdersHistoryView flag; both stay disabled when there is no model.
        /// </summary>
        public RelayCommand UpOrdersHistoryIndexViewCommand => new RelayCommand(_ => { Model?.UpOrdersHistoryIndexView(); }, _ => Model?.IsLastOrdersHistoryView ?? false);
        public RelayCommand DownOrdersHistoryIndexViewCommand => new RelayCommand(_ => { Model?.DownOrdersHistoryIndexView(); }, _ => Model?.IsFirstOrdersHistoryView ?? false);
        public RelayCommand OrdersHistorySelectCommand => new RelayCommand(_ => { Model?.OrdersHistorySelect(); }, _ => OrdersHistoryVisibility != Visibility.Visible);

        /// <summary>
        /// Points history paging mirrors the order history pair, using the model's points flags.
        /// </summary>
        public RelayCommand UpPointsHistoryIndexViewCommand => new RelayCommand(_ => { Model?.UpPointsHistoryIndexView(); }, _ => Model?.IsLastPointsHistoryView ?? false);
        public RelayCommand DownPointsHistoryIndexViewCommand => new RelayCommand(_ => { Model?.DownPointsHistoryIndexView(); }, _ => Model?.IsFirstPointsHistoryView ?? false);
        public RelayCommand PointsHistorySelectCommand => new RelayCommand(_ => { Model?.PointsHistorySelect(); }, _ => PointsHistoryVisibility != Visibility.Visible);

        /// <summary>
        /// Like the other section selectors, usable only while privileges are not Visible.
        /// </summary>
        public RelayCommand PrivilegeSelectCommand => new RelayCommand(_ => { Model?.PrivilegeSelect(); }, _ => PrivilegeVisibility != Visibility.Visible);

        public OrderGuestInfoViewModel()
        {
            // Reuses any model set by the base class, otherwise creates an OrderGuestInfoModel, so
            // the typed Model is non-null after construction unless the base holds another type.
            base.Model = base.Model ?? new OrderGuestInfoModel();
        }
    }
}
