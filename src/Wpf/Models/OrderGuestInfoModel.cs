/*
 * Backs a guest loyalty screen for one order. The constructor reads the order's stored checkin
 * data, fills in the guest's phone, name and balance, restores any saved promocode and the points
 * cap, and then starts background loaders for tags, product lists, actions, privileges,
 * subscriptions and two histories. Guest info, orders history, points history and privileges are
 * shown one at a time, because setting any of their Visibility properties to Visible collapses the
 * other three. Each history keeps a full list and exposes one seven-entry page chosen by an index.
 * Promocode and points changes are written to the order through extension methods that take the
 * shared operation service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using static Plugin.SailPlay.App.Extensions.OperationServiceExtensions;
using static Plugin.SailPlay.App.Extensions.Order.SailPlay.OrderCalcDataExtensions;
using static Plugin.SailPlay.App.Extensions.Order.SailPlay.OrderCheckinDataExtensions;
using static Plugin.SailPlay.App.Extensions.Order.SailPlay.OrderPointsDataExtensions;
using static Plugin.SailPlay.App.Extensions.Order.SailPlay.OrderPromocodesDataExtensions;
using static Plugin.SailPlay.App.Helpers.CultureHelper;
using static Plugin.SailPlay.App.Helpers.KeyboardHelper;
using static Plugin.SailPlay.App.Helpers.PromocodeHelper;

namespace Plugin.SailPlay.App.Wpf.Models
{
	/// <summary>
	/// Most setters raise change notifications through the base class. Some setters also reach into
	/// the order, so OrderId and the operation service must be set before promocode or points logic
	/// runs, and the main constructor does this first.
	/// </summary>
	public class OrderGuestInfoModel : BaseModel
	{
		private IViewManager _viewManager;
		private Action<Exception> _onError;
		private Visibility _guestInfoVisibility;
		private int _ordersHistoryIndexView;
		private Visibility _ordersHistoryVisibility;
		/// <summary>
		/// Holds the full orders history; the bound view holds only the current seven-entry page of
		/// it.
		/// </summary>
		private List<OrderHistory> _ordersHistoryList;
		private ObservableCollection<OrderHistory> _ordersHistoryView;
		private int _pointsHistoryIndexView;
		private Visibility _pointsHistoryVisibility;
		/// <summary>
		/// Holds the full points history, paged into PointsHistoryView the same way.
		/// </summary>
		private List<PointsHistory> _pointsHistoryList;
		private ObservableCollection<PointsHistory> _pointsHistoryView;
		private Visibility _privilegeVisibility;
		private ObservableCollection<PrivilegeItem> _privilegeItemCollection;
		private ObservableCollection<SubscriptionItem> _subscriptionItemCollection;

		private string _phone;
		private string _name;
		private string _tags;
		private string _promocode = string.Empty;
		private int _points;
		/// <summary>
		/// Most points the loyalty calculation allows for this order. It stays zero unless
		/// LoadPointsMax runs, which happens only when bonus write-off is enabled in config.
		/// </summary>
		private int _pointsMax;
		private int _balance;
		private bool _isPointsActivated;
		private bool _isPromocodeActivated;
		private Visibility _enabledBonusWriteOff;

		/// <summary>
		/// Set when an entered promocode contains a newline and activation has been requested. The
		/// next Promocode assignment then turns activation off and strips the old code from the
		/// incoming text.
		/// </summary>
		private bool _clear;
		private string _promocodeTitle;
		private PromocodeStatus _promocodeStatus;
		private ObservableCollection<Product> _favoriteProductCollection;
		private ObservableCollection<Product> _recommendationProductCollection;
		private ObservableCollection<Product> _bonusProductCollection;
		private ObservableCollection<MarketingAction> _personalActionCollection;

		private readonly IOperationService _operationService;

		/// <summary>
		/// Read from the order once in the constructor; LoadUserInfo and every background loader
		/// depend on it.
		/// </summary>
		public CheckinData CheckinData { get; private set; }

		public PromocodeStatus PromocodeStatus
		{
			get => _promocodeStatus;
			set
			{
				_promocodeStatus = value;
				OnPropertyChanged();
			}
		}

		public string PromocodeTitle
		{
			get => _promocodeTitle;
			set
			{
				_promocodeTitle = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<Product> FavoriteProductCollection
		{
			get => _favoriteProductCollection;
			set
			{
				// The incoming value is padded or trimmed to three items before the comparison, so
				// the stored list is always in normalized form.
				var newValue = GetValideFavoriteProductCollection(value);
				if (newValue == _favoriteProductCollection)
				{
					return;
				}

				_favoriteProductCollection = newValue;
				OnPropertyChanged();
				OnPropertyChanged("IsFavoriteProductCollectionEmpty");
			}
		}

		public ObservableCollection<Product> RecommendationProductCollection
		{
			get => _recommendationProductCollection;
			set
			{
				var newValue = GetValideRecommendationProductCollection(value);
				if (newValue == _recommendationProductCollection)
				{
					return;
				}

				_recommendationProductCollection = newValue;
				OnPropertyChanged();
				OnPropertyChanged("IsRecommendationProductCollectionEmpty");
			}
		}

		public ObservableCollection<Product> BonusProductCollection
		{
			get => _bonusProductCollection;
			set
			{
				// Bonus products are normalized with the same three-item rule as recommendations.
				var newValue = GetValideRecommendationProductCollection(value);
				if (newValue == _bonusProductCollection)
				{
					return;
				}

				_bonusProductCollection = newValue;
				OnPropertyChanged();
				OnPropertyChanged("IsBonusProductCollectionEmpty");
			}
		}

		public ObservableCollection<MarketingAction> PersonalActionCollection
		{
			get => _personalActionCollection;
			set
			{
				var newValue = GetValidePersonalActionCollection(value);
				if (newValue == _personalActionCollection)
				{
					return;
				}

				_personalActionCollection = newValue;
				OnPropertyChanged();
				OnPropertyChanged("IsPersonalActionCollectionEmpty");
			}
		}

		public bool IsFirstOrdersHistoryView
		{
			get
			{
				try
				{
					return OrdersHistoryIndexView > 0;
				}
				catch (Exception e)
				{
					Log.Information(e, e.Message);
					return false;
				}
			}
		}
		
		public bool IsLastOrdersHistoryView
		{
			get
			{
				try
				{
					// When the list is empty, (0 - 1) / 7 truncates to 0, so with index 0 this
					// returns false.
					var ordersHistoryListCount = _ordersHistoryList?.Count ?? 0;
					// Pages hold 7 entries, so the last page index is (Count - 1) / 7. Example: 15
					// entries give pages 0..2, and 14 entries give 0..1.
					return OrdersHistoryIndexView < (ordersHistoryListCount - 1) / 7;
				}
				catch (Exception e)
				{
					Log.Information(e, e.Message);
					return false;
				}
			}
		}
		
		public bool IsFirstPointsHistoryView
		{
			get
			{
				try
				{
					return PointsHistoryIndexView > 0;
				}
				catch (Exception e)
				{
					Log.Information(e, e.Message);
					return false;
				}
			}
		}

		public bool IsLastPointsHistoryView
		{
			get 
			{
				try
				{
					var pointsHistoryListCount = _pointsHistoryList?.Count ?? 0;
					// Same paging rule as the orders history: 7 entries per page, last index is
					// (Count - 1) / 7.
					return PointsHistoryIndexView < (pointsHistoryListCount - 1) / 7;
				}
				catch(Exception e)
				{
					Log.Information(e, e.Message);
					return false;
				}
			}
		}

		public string Phone
		{
			get => _phone;
			set
			{
				if (_phone == value)
				{
					return;
				}

				_phone = value;
				OnPropertyChanged();
			}
		}

		public string Name
		{
			get => _name;
			set
			{
				if (_name == value)
				{
					return;
				}

				_name = value;
				OnPropertyChanged();
			}
		}

		public string Tags
		{
			get => _tags;
			set
			{
				if (_tags == value)
				{
					return;
				}

				_tags = value;
				OnPropertyChanged();
			}
		}

		public string Promocode
		{
			get => _promocode;
			set
			{
				// This is the first assignment after a newline-triggered activation. Dropping the
				// flag also clears the order's promocode data, and the previous code is removed
				// from the new text. Example: old code ABC and input ABCXY leave XY.
				if (_clear)
				{
					IsPromocodeActivated = false;
					// Replace throws on an empty search string, so a blank previous code takes the
					// new value unchanged.
					if ((_promocode?.Length ?? 0) > 0)
					{
						_promocode = (value ?? "").Replace(_promocode, string.Empty);
					}
					else
					{
						_promocode = value;
					}

					_clear = false;
				}
				else if ((value ?? "").Contains("\n")) 
				{
					_clear = true;
					PromocodeActivate();
				}
				else
				{
					_promocode = value;
				}

				// Notification fires on every path, including the newline case where the stored
				// text did not change.
				OnPropertyChanged();
			}
		}

		public int Points
		{
			get => _points;
			set
			{
				if (_points != value)
				{
					_points = value;
					OnPropertyChanged();
				}
				// Any assignment, even of the same number, turns the points flag off, so
				// PointsActivate must run again to write a new amount to the order.
				IsPointsActivated = false;
			}
		}

		public int Balance
		{
			get => _balance;
			set
			{
				if (_balance == value)
				{
					return;
				}

				_balance = value;
				OnPropertyChanged();
			}
		}

		public bool IsPointsActivated
		{
			get => _isPointsActivated;
			set
			{
				if (_isPointsActivated == value)
				{
					return;
				}

				_isPointsActivated = value;
				OnPropertyChanged();
			}
		}

		public bool IsPromocodeActivated
		{
			get => _isPromocodeActivated;
			set
			{
				if (_isPromocodeActivated != value)
				{
					_isPromocodeActivated = value;
					OnPropertyChanged();
				}
				
				// This runs on every assignment, changed or not. A false value clears the order's
				// promocode data and restores the default title, so each repeated false assignment
				// repeats the clearing.
				var order = PluginContext.Operations.GetOrderById(OrderId);
				if (!_isPromocodeActivated)
				{
					order.ClearPromocodeData(_operationService);
					PromocodeTitle = GetCultureString("string_promocode");
				}
			}
		}

		public Visibility EnabledBonusWriteOff
		{
			get => _enabledBonusWriteOff;
			set
			{
				if (_enabledBonusWriteOff != value)
				{
					_enabledBonusWriteOff = value;
					OnPropertyChanged();
				}
			}
		}

		public Visibility GuestInfoVisibility
		{
			get => _guestInfoVisibility;
			set
			{
				if (_guestInfoVisibility != value)
				{
					_guestInfoVisibility = value;
					OnPropertyChanged();
				}

				// Only a Visible assignment collapses the other panels. Assigning Collapsed does
				// nothing further, which keeps the four visibility setters from cascading into
				// each other.
				if (_guestInfoVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					OrdersHistoryVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public int OrdersHistoryIndexView
		{
			get => _ordersHistoryIndexView;
			private set
			{
				// Notification fires only on a change, but the page below is rebuilt on every
				// assignment. The loaders rely on this when they reset to page 0 after replacing
				// the list.
				try
				{
					if (_ordersHistoryIndexView != value)
					{
						_ordersHistoryIndexView = value;
						OnPropertyChanged();
					}

					// The first entry of the page is value * 7. Example: page 2 starts at entry 14;
					// with 17 entries count is 3, so entries 14..16 are shown.
					var firstEntryIndex = value * 7;
					var ordersHistoryListCount = _ordersHistoryList?.Count ?? 0;
					// Takes seven entries or whatever remains. Example: 14 entries on page 2 give
					// count 0 and an empty page; 17 entries on page 3 give a negative count.
					var count = ordersHistoryListCount - firstEntryIndex > 7 ? 7 : ordersHistoryListCount - firstEntryIndex;
					// GetRange throws on a negative start or count, or on a range past the end.
					// The catches below swallow that, leaving the previous page in
					// OrdersHistoryView while the index keeps the new value.
					var list = _ordersHistoryList?.GetRange(firstEntryIndex, count) ?? Enumerable.Empty<OrderHistory>().ToList();
					OrdersHistoryView = new ObservableCollection<OrderHistory>(list);
				}
				catch (ArgumentOutOfRangeException) { }
				catch (ArgumentException) {}
			}
		}

		public Visibility OrdersHistoryVisibility
		{
			get => _ordersHistoryVisibility;
			set
			{
				if (_ordersHistoryVisibility != value)
				{
					_ordersHistoryVisibility = value;
					OnPropertyChanged();
				}

				if (_ordersHistoryVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<OrderHistory> OrdersHistoryView
		{
			get => _ordersHistoryView;
			private set
			{
				if (_ordersHistoryView == value)
				{
					return;
				}

				_ordersHistoryView = value;
				OnPropertyChanged();
			}
		}

		public int PointsHistoryIndexView
		{
			get => _pointsHistoryIndexView;
			private set
			{
				try
				{
					if (_pointsHistoryIndexView != value)
					{
						_pointsHistoryIndexView = value;
						OnPropertyChanged();
					}

					// The first entry of the page is value * 7; clamping and failures follow the
					// orders history setter.
					var firstEntryIndex = value * 7;
					var pointsHistoryListCount = _pointsHistoryList?.Count ?? 0;
					var count = pointsHistoryListCount - firstEntryIndex > 7 ? 7 : pointsHistoryListCount - firstEntryIndex;
					var list = _pointsHistoryList?.GetRange(firstEntryIndex, count) ?? Enumerable.Empty<PointsHistory>().ToList();
					PointsHistoryView = new ObservableCollection<PointsHistory>(list);
				}
				catch (ArgumentOutOfRangeException) { }
				catch (ArgumentException) { }
			}
		}

		public Visibility PointsHistoryVisibility
		{
			get => _pointsHistoryVisibility;
			set
			{
				if (_pointsHistoryVisibility != value)
				{
					_pointsHistoryVisibility = value;
					OnPropertyChanged();
				}

				if (_pointsHistoryVisibility == Visibility.Visible)
				{
					OrdersHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<PointsHistory> PointsHistoryView
		{
			get => _pointsHistoryView;
			private set
			{
				if (_pointsHistoryView == value)
				{
					return;
				}

				_pointsHistoryView = value;
				OnPropertyChanged();
			}
		}

		public Visibility PrivilegeVisibility
		{
			get => _privilegeVisibility;
			set
			{
				if (_privilegeVisibility != value)
				{
					_privilegeVisibility = value;
					OnPropertyChanged();
				}

				if (_privilegeVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					OrdersHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<PrivilegeItem> PrivilegeItemCollection
		{
			get => _privilegeItemCollection;
			private set
			{
				if (_privilegeItemCollection == value)
				{
					return;
				}

				_privilegeItemCollection = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<SubscriptionItem> SubscriptionItemCollection
		{
			get => _subscriptionItemCollection;
			private set
			{
				if (_subscriptionItemCollection == value)
				{
					return;
				}

				_subscriptionItemCollection = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Set inside the constructor's loading operation; every order lookup in this class uses
		/// it.
		/// </summary>
		public Guid OrderId { get; private set; }

		/// <summary>
		/// Leaves OrderId empty and the operation service null.
		/// </summary>
		public OrderGuestInfoModel()
		{
			// For designer
		}

		public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
		{
			_operationService = operationService;
			RunLoadingOperation(() =>
					{
						try
						{
							// OrderId is set first because the promocode setters below look the
							// order up by it.
							OrderId = orderId;
							_viewManager = viewManager;
							_onError = onError;

							PromocodeTitle = GetCultureString("string_promocode");

							GuestInfoVisibility = Visibility.Visible;

							SetLoadingMessage(GetCultureString("string_get_guest_data"));
							var order = PluginContext.Operations.GetOrderById(orderId);
							
							// Everything shown about the guest comes from this data. If it is
							// null, LoadUserInfo logs the failure and the guest fields stay empty.
							CheckinData = order.GetCheckinData();

							LoadUserInfo();

							// Assigned through the setter. With _clear still false, a stored code
							// without a newline is kept as is.
							Promocode = order.GetPromocodeData();
							// Setting this to false also clears the order's promocode data and
							// resets the title, through the setter.
							IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
							// A restored code is checked again without a phone; when no code is
							// restored, the status is Default.
							PromocodeStatus = IsPromocodeActivated ? CheckPromocode(Promocode, null) : PromocodeStatus.Default;

							// Points start inactive; they are written to the order only by
							// PointsActivate.
							IsPointsActivated = false;
							if (PluginContext.Config.EnabledBonusWriteOff)
							{
								SetLoadingMessage(GetCultureString("string_get_redeemed_points"));
								LoadPointsMax();

								EnabledBonusWriteOff = Visibility.Visible;
							}
							else
							{
								EnabledBonusWriteOff = Visibility.Collapsed;
							}
						}
						catch (Exception e)
						{
							// Any failure in the primary load returns to the action selector view
							// for the same order.
							Log.Error(e, e.Message);
							GoToBack();
						}
						finally
						{
							ClearLoadingMessage();
						}

						try
						{
							// The secondary loaders are started through a continuation chain after
							// the primary load. Each loader catches and logs its own errors, so
							// this catch only sees failures while the chain is being built. The
							// task passed to each loader is not used.
							Task.Run(async () => await LoadUserTags())
								.ContinueWith(async task => await LoadFavoriteProductCollection(task))
								.ContinueWith(async task => await LoadRecommendationProductCollection(task))
								.ContinueWith(async task => await LoadBonusProductCollection(task))
								.ContinueWith(async task => await LoadPersonalActionCollection(task))
								.ContinueWith(async task => await PrivilegeLoad(task))
								.ContinueWith(async task => await SubscriptionsLoad(task))
								.ContinueWith(async task => await LoadOrderHistory(task))
								.ContinueWith(async task => await LoadPointsHistory(task));
						}
						catch (Exception e)
						{
							Log.Error(e, "Loading secondary data failed: {ErrorMessage}", e.Message);
						}
					});
		}

		public void AddProduct(string productId)
		{
			RunLoadingOperation(() =>
			{
				try
				{
					// A malformed id leaves Guid.Empty, which is still passed on to the order
					// extension.
					Guid.TryParse(productId, out var productIdGuid);
					var order = PluginContext.Operations.GetOrderById(OrderId);
					order.AddSailPlayPreferenceProduct(productIdGuid, _operationService);
				}
				catch (Exception e)
				{
					Log.Error(e, e.Message);
				}
			});
		}

		public bool CanAddProduct(string productId)
		{
			try
			{
				// An unparseable id is looked up as Guid.Empty. A missing product or any exception
				// gives false; otherwise the product's active flag decides.
				Guid.TryParse(productId, out var productIdGuid);
				var product = PluginContext.Operations.TryGetProductById(productIdGuid);
				if (product == null)
				{
					return false;
				}

				return product.IsActive;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void GoToBack()
		{
			try
			{
				// Rebuilds the action selector with the same order, view manager, error handler
				// and operation service.
				PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, _viewManager, _onError, _operationService));
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}

		public void ToOrder()
		{
			// The window is closed through its dispatcher, so the call also works when made from a
			// background thread.
			ViewModel.Window.Dispatcher.Invoke(() =>
			{
				ViewModel.Window.Close();
			});
		}

		public void ShowPointsKeyboard()
		{
			try
			{
				// The keyboard starts with the current amount. Non-numeric text gives 0, and any
				// assignment here turns points activation off.
				Points = int.Parse(ShowKeyboard(_viewManager, ViewModel.Window, GetCultureString("string_enter_number_of_points_to_be_redeemed"), Points.ToString(), 6));
			}
			catch (FormatException)
			{
				Points = 0;
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				Points = 0;
			}
		}

		public void ShowPromocodeKeyboard()
		{
			try
			{
				// The result goes through the Promocode setter, so text containing a newline
				// triggers activation instead of being stored.
				Promocode = ShowKeyboard(_viewManager, ViewModel.Window, GetCultureString("string_enter_promo_code"), Promocode, 12);
			}
			
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}

		public void PointsActivate()
		{
			RunLoadingOperation(() =>
			{
				// Toggle: deactivation writes 0 points, and activation caps the amount at
				// _pointsMax. Example: with a cap of 150 and 200 entered, an error message is
				// shown and 150 is written.
				var isPointsActivated = !IsPointsActivated;
				if (IsPointsActivated)
				{
					Points = 0;
				}
				else if(Points > _pointsMax)
				{
					PluginContext.Operations.AddErrorMessage(string.Format(GetCultureString("string_it_is_not_possible_to_write_off_more_points_for_order"), _pointsMax));
					Points = _pointsMax;
				}

				// The new state is decided before Points is assigned, since assigning it resets the
				// flag.
				IsPointsActivated = isPointsActivated;
				
				// The order is updated on both toggles, so deactivation stores 0 points there.
				var order = PluginContext.Operations.GetOrderById(OrderId);
				order.SetPointsData(Points, _operationService);
			});
		}

		public void ClearPoints()
		{
			// Resets only the local state; the order's points data is left as it was.
			Points = 0;
			IsPointsActivated = false;
		}

		public void PromocodeActivate()
		{
			RunLoadingOperation(() =>
			{
				var order = PluginContext.Operations.GetOrderById(OrderId);

				// Only activation is checked with the service. The code is written to the order
				// only when the check returns Applied; any other status leaves everything
				// unchanged. Deactivation just flips the flag, and the flag's setter clears the
				// order data.
				if (!IsPromocodeActivated)
				{
					// A blank phone is sent to the check as null.
					var phone = order.GetCheckinData()?.UserPhone;
					phone = string.IsNullOrWhiteSpace(phone) ? null : phone;

					SetLoadingMessage(GetCultureString("string_request_for_information_by_promo_code"));
					PromocodeStatus = CheckPromocode(Promocode, phone);

					if (PromocodeStatus == PromocodeStatus.Applied)
					{
						SetLoadingMessage(GetCultureString("string_application_of_promo_code"));
						order.SetPromocodeData(Promocode, _operationService);
						PromocodeTitle = GetCultureString("string_promocode_applied");
					}
					else
					{
						return;
					}
				}

				IsPromocodeActivated = !IsPromocodeActivated;
			});
		}

		public void RemovePromocode()
		{
			// Deactivation clears the order data through the flag's setter. The status is reset
			// only here, not in PromocodeActivate.
			if (IsPromocodeActivated)
			{
				IsPromocodeActivated = false;
				PromocodeStatus = PromocodeStatus.Default;
			}

			// Goes through the setter, so if a newline activation is pending, this assignment also
			// consumes the _clear flag.
			Promocode = string.Empty;
		}

		public void GuestInfoSelect()
		{
			GuestInfoVisibility = Visibility.Visible;
		}
		
		public void UpOrdersHistoryIndexView()
		{
			// No bounds check here. The index setter swallows out-of-range pages, and IsFirst and
			// IsLast compute whether a move stays within the list.
			OrdersHistoryIndexView = OrdersHistoryIndexView + 1;
		}

		public void DownOrdersHistoryIndexView()
		{
			OrdersHistoryIndexView = OrdersHistoryIndexView - 1;
		}
		public void OrdersHistorySelect()
		{
			OrdersHistoryVisibility = Visibility.Visible;
		}

		public void UpPointsHistoryIndexView()
		{
			// Uses the same paging rule and failure handling as the orders history.
			PointsHistoryIndexView = PointsHistoryIndexView + 1;
		}

		public void DownPointsHistoryIndexView()
		{
			PointsHistoryIndexView = PointsHistoryIndexView - 1;
		}

		public void PointsHistorySelect()
		{
			PointsHistoryVisibility = Visibility.Visible;
		}

		public void PrivilegeSelect()
		{
			PrivilegeVisibility = Visibility.Visible;
		}

		private async Task PrivilegeLoad(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// A one-item placeholder is published first and then replaced by the result of
					// GetPrivilege. On failure the placeholder stays and the error is logged.
					PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(new List<PrivilegeItem>()
					{
						new PrivilegeItem()
						{
							Description = GetCultureString("string_loading")
						}
					});

					PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(CheckinData.GetPrivilege());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to load privileges: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task SubscriptionsLoad(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Follows the same placeholder-then-data pattern as privileges.
					SubscriptionItemCollection = new ObservableCollection<SubscriptionItem>(new List<SubscriptionItem>()
					{
						new SubscriptionItem()
						{
							Description = GetCultureString("string_loading")
						}
					});

					SubscriptionItemCollection = new ObservableCollection<SubscriptionItem>(CheckinData.GetSubscriptions());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to load swubscriptions: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadPointsHistory(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Setting page 0 publishes the placeholder, and then the real list replaces
					// it. Page 0 is set again because the index setter re-slices even when the
					// index is unchanged.
					_pointsHistoryList = new List<PointsHistory>()
					{
						new PointsHistory()
						{
							Description = $"                        {GetCultureString("string_loading")}"
						}
					};
					PointsHistoryIndexView = 0;

					_pointsHistoryList = CheckinData.GetPointsHistory().ToList();
					PointsHistoryIndexView = 0;
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to load bonus history: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadOrderHistory(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Follows the same placeholder-then-list sequence as the points history; a
					// failure leaves the placeholder page shown.
					_ordersHistoryList = new List<OrderHistory>()
					{
						new OrderHistory()
						{
							OrderNum = GetCultureString("string_loading")
						}
					};
					OrdersHistoryIndexView = 0;

					_ordersHistoryList = CheckinData.GetOrdersHistory().ToList();
					OrdersHistoryIndexView = 0;
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to load operation history: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadUserTags()
		{
			await Task.Run(() =>
			{
				try
				{
					// Tags are shown one per line. A failure replaces the loading text with the
					// no-tags text.
					Tags = GetCultureString("string_loading");

					Tags = string.Join("\n", CheckinData.GetTags());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to get user tags: {ErrorMessage}", e.Message);
					Tags = GetCultureString("string_no_tags");
				}
			});
		}

		private void LoadUserInfo()
		{
			try
			{ 
				Phone = CheckinData.UserPhone;
				// Joins the first and middle names with a space; a missing middle name leaves a
				// trailing space.
				Name = $"{CheckinData.FirstName} {CheckinData.MiddleName}";
				Balance = CheckinData.TotalPoints;
			}
			catch(Exception e)
			{
				Log.Error(e, "Failed to get user information: {ErrorMessage}", e.Message);
			}
		}

		private void LoadPointsMax()
		{
			var order = PluginContext.Operations.GetOrderById(OrderId);
			// Runs the marketing calculation for the order; a missing result or cart gives a cap
			// of 0.
			var calcData = order.MarketingActionCalc(_operationService).GetMarketingActionCalcData();
			_pointsMax = calcData?.Cart?.TotalDiscountPointsMaxForUser ?? 0;

			// Points default to the cap when they are zero, negative or above it. Example: with a
			// cap of 120, Points 0 becomes 120, while Points 50 stays 50.
			if (Points > _pointsMax || Points <= 0)
			{
				Points = _pointsMax;
			}
		}

		private async Task LoadFavoriteProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Without checkin data, the collection stays null and is not normalized.
					if (CheckinData == null)
					{
						return;
					}

					FavoriteProductCollection = new ObservableCollection<Product>(CheckinData.GetFavoriteProducts());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to get dish collection: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadRecommendationProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					if (CheckinData == null)
					{
						return;
					}

					RecommendationProductCollection = new ObservableCollection<Product>(CheckinData.GetRecommendationProducts());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to get dish collection: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadBonusProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					if (CheckinData == null)
					{
						return;
					}

					// Goes through BonusProductCollection's setter, which pads or trims the list
					// to three items.
					BonusProductCollection = new ObservableCollection<Product>(CheckinData.GetBonusProducts());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to get dish collection: {ErrorMessage}", e.Message);
				}
			});
		}

		private async Task LoadPersonalActionCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					if (CheckinData == null)
					{
						return;
					}

					// Goes through the setter, which pads the list with placeholder actions whose
					// Description is null.
					PersonalActionCollection = new ObservableCollection<MarketingAction>(CheckinData.GetPersonalActions());
				}
				catch (Exception e)
				{
					Log.Error(e, "Failed to get dish collection: {ErrorMessage}", e.Message);
				}
			});
		}
		
		private ObservableCollection<Product> GetValideFavoriteProductCollection(ObservableCollection<Product> collection)
		{
			// Pads with unnamed products so the view always receives three slots.
			return GetValideCollection(collection, 3, () => new Product()
			{
				Name = null
			});
		}

		private ObservableCollection<Product> GetValideRecommendationProductCollection(ObservableCollection<Product> collection)
		{
			return GetValideCollection(collection, 3, () => new Product()
			{
				Name = null
			});
		}

		private ObservableCollection<MarketingAction> GetValidePersonalActionCollection(ObservableCollection<MarketingAction> collection)
		{
			return GetValideCollection(collection, 3, () => new MarketingAction()
			{
				Description = null
			});
		}

		private ObservableCollection<T> GetValideCollection<T>(ObservableCollection<T> collection, int maxCount, Func<T> emtpyItemGenerator)
		{
			try
			{
				// A null input is treated as empty and becomes three placeholders.
				collection = collection ?? new ObservableCollection<T>();

				if (collection.Count < maxCount)
				{
					var items = new ObservableCollection<T>(collection);
					// The loop bound uses the input's count, not the count of the growing copy.
					// Example: one item with maxCount 3 adds two placeholders.
					for (int i = 0; i < maxCount - collection.Count; i++)
					{
						items.Add(emtpyItemGenerator());
					}

					return items;
				}
				else
				{
					// Longer inputs keep their first maxCount items in order. Every path returns a
					// new collection, so the property setters always see a new reference and raise
					// notifications.
					return new ObservableCollection<T>(collection.Take(maxCount));
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while generating the correct collection for preferences: {Error Message}", e.Message);
				// On failure an empty collection is returned, without placeholders.
				return new ObservableCollection<T>();
			}
		}

		public void OnBarcodeScanned(string value)
		{
			RunLoadingOperation(() =>
			{
				try
				{
					var order = PluginContext.Operations.GetOrderById(OrderId);
					// Scanned values are handed to the shared helper along with the current order,
					// operation service and view manager; failures are only logged.
					BarcodeScannedHelper.OnBarcodeScanned(value, order, _operationService, _viewManager);
				}
				catch (Exception e)
				{
					Log.Error(e, "An attempt to process the scanned value failed with an error: {ErrorMessage}", e.Message);
				}
			});
		}
	}
}
