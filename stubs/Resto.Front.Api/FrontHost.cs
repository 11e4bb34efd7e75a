// Stand-in for the host program (the restaurant front end), which is not rebuilt here: a plain
// in-memory host that lets the plug-in run. It keeps orders, products and users, the payment systems,
// cheque task processors, buttons and subscriptions the plug-in registers, prints and keeps the
// messages it shows, and raises what the real host would: the payment screen, a scanned barcode, a
// printed cheque, a closed order, an opened cafe session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public sealed class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ILog, IServiceProvider
    {
        private readonly object _sync = new object();
        private readonly string _configsDirectory;
        private readonly Dictionary<Guid, Product> _products = new Dictionary<Guid, Product>();
        private readonly Dictionary<Guid, Order> _orders = new Dictionary<Guid, Order>();
        private readonly Dictionary<string, User> _usersByPin = new Dictionary<string, User>();
        private readonly List<PaymentType> _paymentTypes = new List<PaymentType> { new PaymentType("Cash", null) };
        private readonly List<IPaymentProcessor> _paymentSystems = new List<IPaymentProcessor>();
        private readonly List<IChequeTaskProcessor> _chequeTaskProcessors = new List<IChequeTaskProcessor>();
        private readonly List<(string Caption, Action<IOrder, IOperationService, IViewManager> Callback)> _orderButtons = new List<(string, Action<IOrder, IOperationService, IViewManager>)>();
        private readonly List<(string Caption, Action<IViewManager> Callback)> _menuButtons = new List<(string, Action<IViewManager>)>();
        private readonly List<Action<IOrder, IOperationService, IViewManager>> _navigatingToPaymentScreen = new List<Action<IOrder, IOperationService, IViewManager>>();
        private readonly List<Func<string, IOrder, IOperationService, IViewManager, bool>> _barcodeScanned = new List<Func<string, IOrder, IOperationService, IViewManager, bool>>();
        private readonly List<Action<IOrder>> _orderClosed = new List<Action<IOrder>>();
        private readonly List<Action> _cafeSessionOpened = new List<Action>();
        private int _lastOrderNumber;

        public FrontHost(string configsDirectory, string uiCulture = "ru-RU")
        {
            _configsDirectory = configsDirectory;
            UICulture = new CultureInfo(uiCulture);
            ViewManager = new HostViewManager(this);
        }

        public CultureInfo UICulture { get; set; }

        /// <summary>The view manager handed to the plug-in; it answers from the input its caller queues.</summary>
        public HostViewManager ViewManager { get; }

        /// <summary>Every message the plug-in showed, prefixed with its kind.</summary>
        public List<string> Messages { get; } = new List<string>();

        public List<string> LogLines { get; } = new List<string>();

        public bool PrintToConsole { get; set; } = true;

        public IReadOnlyList<IPaymentProcessor> PaymentSystems { get { lock (_sync) return _paymentSystems.ToList(); } }

        public IReadOnlyList<IChequeTaskProcessor> ChequeTaskProcessors { get { lock (_sync) return _chequeTaskProcessors.ToList(); } }

        public IReadOnlyList<string> OrderButtons { get { lock (_sync) return _orderButtons.Select(item => item.Caption).ToList(); } }

        public IReadOnlyList<string> MenuButtons { get { lock (_sync) return _menuButtons.Select(item => item.Caption).ToList(); } }

        public int SubscriptionCount
        {
            get { lock (_sync) return _navigatingToPaymentScreen.Count + _barcodeScanned.Count + _orderClosed.Count + _cafeSessionOpened.Count; }
        }

        /// <summary>Hands this host to the plug-in through Resto.Front.Api.PluginContext.</summary>
        public FrontHost Install()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            PluginContext.Services = this;
            return this;
        }

        public IProduct AddProduct(string name, decimal price, bool sellingRestricted = false, bool isActive = true, string size = "", Guid? id = null)
        {
            var product = new Product(id ?? Guid.NewGuid(), name, price, isActive, size) { SellingRestricted = sellingRestricted };
            lock (_sync) _products[product.Id] = product;
            return product;
        }

        public void AddUser(string name, string pin)
        {
            lock (_sync) _usersByPin[pin] = new User(name);
        }

        public IOrder CreateOrder(params (IProduct Product, decimal Amount)[] items)
        {
            Order order;
            lock (_sync)
            {
                order = new Order(Guid.NewGuid(), ++_lastOrderNumber);
                _orders[order.Id] = order;
            }
            foreach (var (product, amount) in items)
                AddItem(order, product, amount);
            return order;
        }

        #region Raising what the host would

        public void NavigateToPaymentScreen(IOrder order)
        {
            foreach (var handler in Snapshot(_navigatingToPaymentScreen))
                handler(GetOrderById(order.Id), this, ViewManager);
        }

        /// <summary>Returns whether a handler took the barcode.</summary>
        public bool ScanBarcode(IOrder order, string barcode)
        {
            var taken = false;
            foreach (var handler in Snapshot(_barcodeScanned))
                taken |= handler(barcode, GetOrderById(order.Id), this, ViewManager);
            return taken;
        }

        public void PrintCheque(IOrder order, bool isRefund)
        {
            var current = GetOrderById(order.Id);
            var sales = current.Items.Select(item => (IChequeSale)new ChequeSale(item.Product.Id, item.Amount, item.Price)).ToList();
            var chequeTask = new ChequeTask(current.Id, current.Number, isRefund, sales);
            Print($"cheque{(isRefund ? " (storno)" : string.Empty)} for order #{current.Number}: {current.ResultSum}");
            foreach (var processor in Snapshot(_chequeTaskProcessors))
                processor.AfterDoCheckAction(chequeTask, this);
        }

        public void CloseOrder(IOrder order)
        {
            var current = (Order)GetOrderById(order.Id);
            current.IsClosed = true;
            foreach (var handler in Snapshot(_orderClosed))
                handler(current);
        }

        public void OpenCafeSession()
        {
            foreach (var handler in Snapshot(_cafeSessionOpened))
                handler();
        }

        public void PressOrderButton(string caption, IOrder order)
        {
            var button = Snapshot(_orderButtons).First(item => item.Caption == caption);
            button.Callback(GetOrderById(order.Id), this, ViewManager);
        }

        public void PressMenuButton(string caption)
        {
            Snapshot(_menuButtons).First(item => item.Caption == caption).Callback(ViewManager);
        }

        #endregion

        #region IOperationService

        public ICredentials AuthenticateByPin(string pin)
        {
            lock (_sync)
            {
                if (pin != null && _usersByPin.TryGetValue(pin, out var user))
                    return new Credentials(user);
            }
            throw new UnauthorizedAccessException("No user has this PIN.");
        }

        public HostTerminalSettings GetHostTerminalSettings() => new HostTerminalSettings { UICulture = UICulture };

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsFromAnotherTerminal)
        {
            var paymentType = new PaymentType(paymentProcessor.PaymentSystemName, paymentProcessor.PaymentSystemKey);
            lock (_sync)
            {
                if (_paymentSystems.Any(item => item.PaymentSystemKey == paymentProcessor.PaymentSystemKey))
                    throw new InvalidOperationException($"Payment system {paymentProcessor.PaymentSystemKey} is already registered.");
                _paymentSystems.Add(paymentProcessor);
                _paymentTypes.Add(paymentType);
            }
            return new Registration(() =>
            {
                lock (_sync)
                {
                    _paymentSystems.Remove(paymentProcessor);
                    _paymentTypes.Remove(paymentType);
                }
            });
        }

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor) => Register(_chequeTaskProcessors, chequeTaskProcessor);

        public IOrder GetOrderById(Guid orderId)
        {
            lock (_sync)
            {
                if (_orders.TryGetValue(orderId, out var order))
                    return order;
            }
            throw new KeyNotFoundException($"Order {orderId} is not found.");
        }

        public IProduct TryGetProductById(Guid productId)
        {
            lock (_sync) return _products.TryGetValue(productId, out var product) ? product : null;
        }

        public bool IsProductSellingRestricted(IProduct product) => ((Product)product).SellingRestricted;

        public void AddErrorMessage(string message) => Keep("error", message);

        public void AddNotificationMessage(string message) => Keep("notification", message);

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            var current = (Order)GetOrderById(order.Id);
            lock (_sync) return current.ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        public void AddOrderExternalData(string key, string value, IOrder order, ICredentials credentials)
        {
            // External data may still be written on a closed order.
            var current = EditableOrder(order, credentials, allowClosed: true);
            lock (_sync) current.ExternalData[key] = value;
        }

        public IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, ICredentials credentials)
        {
            return AddItem(EditableOrder(order, credentials), product, amount);
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes()
        {
            lock (_sync) return _paymentTypes.ToList();
        }

        public IPaymentItem AddPaymentItem(decimal sum, string customData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var current = EditableOrder(order, credentials);
            var paymentItem = new PaymentItem(Guid.NewGuid(), sum, paymentType, customData);
            lock (_sync) current.PaymentList.Add(paymentItem);
            return paymentItem;
        }

        public void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            var current = EditableOrder(order, credentials);
            lock (_sync) current.PaymentList.RemoveAll(item => item.Id == paymentItem.Id);
        }

        #endregion

        #region INotificationService, IPluginIntegrationService, ILog, IServiceProvider

        public IDisposable SubscribeOnNavigatingToPaymentScreen(Action<IOrder, IOperationService, IViewManager> handler) => Register(_navigatingToPaymentScreen, handler);

        public IDisposable SubscribeOnBarcodeScanned(Func<string, IOrder, IOperationService, IViewManager, bool> handler) => Register(_barcodeScanned, handler);

        public IDisposable SubscribeOnOrderClosed(Action<IOrder> handler) => Register(_orderClosed, handler);

        public IDisposable SubscribeOnCafeSessionOpened(Action handler) => Register(_cafeSessionOpened, handler);

        public string GetConfigsDirectoryPath() => _configsDirectory;

        public IDisposable AddButtonOnOrderEditScreen(string caption, Action<IOrder, IOperationService, IViewManager> callback) => Register(_orderButtons, (caption, callback));

        public IDisposable AddButtonOnPluginsMenu(string caption, Action<IViewManager> callback) => Register(_menuButtons, (caption, callback));

        public void Info(string message) => KeepLog("INFO", message);

        public void Warn(string message) => KeepLog("WARN", message);

        public void Error(string message) => KeepLog("ERROR", message);

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

        #endregion

        #region Private

        private Order EditableOrder(IOrder order, ICredentials credentials, bool allowClosed = false)
        {
            if (!(credentials is Credentials))
                throw new UnauthorizedAccessException("An edit needs the credentials of a user of this host.");
            var current = (Order)GetOrderById(order.Id);
            if (current.IsClosed && !allowClosed)
                throw new InvalidOperationException($"Order #{current.Number} is closed.");
            return current;
        }

        private OrderProductItem AddItem(Order order, IProduct product, decimal amount)
        {
            var item = new OrderProductItem(product, amount, product.Price);
            lock (_sync) order.ItemList.Add(item);
            return item;
        }

        private IDisposable Register<T>(List<T> list, T item)
        {
            lock (_sync) list.Add(item);
            return new Registration(() => { lock (_sync) list.Remove(item); });
        }

        private List<T> Snapshot<T>(List<T> list)
        {
            lock (_sync) return list.ToList();
        }

        internal void Keep(string kind, string message)
        {
            lock (_sync) Messages.Add($"{kind}: {message}");
            Print($"{kind}: {message}");
        }

        private void KeepLog(string level, string message)
        {
            lock (_sync) LogLines.Add($"{level} {message}");
        }

        private void Print(string line)
        {
            if (PrintToConsole)
                Console.WriteLine($"[host] {line}");
        }

        internal IUser FindUserByPin(string pin)
        {
            lock (_sync) return pin != null && _usersByPin.TryGetValue(pin, out var user) ? user : null;
        }

        private sealed class Registration : IDisposable
        {
            private Action _undo;

            public Registration(Action undo) => _undo = undo;

            public void Dispose()
            {
                _undo?.Invoke();
                _undo = null;
            }
        }

        private sealed class User : IUser
        {
            public User(string name) => Name = name;
            public string Name { get; }
        }

        private sealed class Credentials : ICredentials
        {
            public Credentials(IUser user) => User = user;
            public IUser User { get; }
        }

        private sealed class ProductSize : IProductSize, IProductScale
        {
            public ProductSize(string name) => Name = name;
            public string Name { get; }
            public IProductSize DefaultSize => this;
        }

        private sealed class Product : IProduct
        {
            public Product(Guid id, string name, decimal price, bool isActive, string size)
            {
                Id = id; Name = name; Price = price; IsActive = isActive; Scale = new ProductSize(size);
            }
            public Guid Id { get; }
            public string Name { get; }
            public decimal Price { get; }
            public bool IsActive { get; }
            public IProductScale Scale { get; }
            public bool SellingRestricted { get; set; }
        }

        private sealed class OrderProductItem : IOrderProductItem
        {
            public OrderProductItem(IProduct product, decimal amount, decimal price)
            {
                Product = product; Amount = amount; Price = price;
            }
            public IProduct Product { get; }
            public decimal Amount { get; }
            public decimal Price { get; }
        }

        private sealed class PaymentType : IPaymentType
        {
            public PaymentType(string name, string paymentSystemKey)
            {
                Name = name; PaymentSystemKey = paymentSystemKey;
            }
            public string Name { get; }
            public string PaymentSystemKey { get; }
        }

        private sealed class PaymentItem : IPaymentItem
        {
            public PaymentItem(Guid id, decimal sum, IPaymentType type, string customData)
            {
                Id = id; Sum = sum; Type = type; CustomData = customData;
            }
            public Guid Id { get; }
            public decimal Sum { get; }
            public IPaymentType Type { get; }
            public string CustomData { get; }
        }

        private sealed class Order : IOrder
        {
            public Order(Guid id, int number) { Id = id; Number = number; }
            public Guid Id { get; }
            public int Number { get; }
            public bool IsClosed { get; set; }
            /// <summary>
            /// ResultSum here is only amount times price summed over the items, with nothing taken
            /// off. For example, 2 items at 150 and 1 item at 40 give 340. Payments added to the
            /// order do not change this sum.
            /// </summary>
            public decimal ResultSum => ItemList.Sum(item => item.Amount * item.Price);
            public List<IOrderProductItem> ItemList { get; } = new List<IOrderProductItem>();
            public List<IPaymentItem> PaymentList { get; } = new List<IPaymentItem>();
            public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
            public IReadOnlyList<IOrderProductItem> Items => ItemList.ToList();
            public IReadOnlyList<IPaymentItem> Payments => PaymentList.ToList();
        }

        private sealed class ChequeSale : IChequeSale
        {
            public ChequeSale(Guid productId, decimal amount, decimal price)
            {
                ProductId = productId; Amount = amount; Price = price;
            }
            public Guid ProductId { get; }
            public decimal Amount { get; }
            public decimal Price { get; }
        }

        private sealed class ChequeTask : IChequeTask
        {
            public ChequeTask(Guid orderId, int orderNumber, bool isRefund, IReadOnlyList<IChequeSale> sales)
            {
                OrderId = orderId; OrderNumber = orderNumber; IsRefund = isRefund; Sales = sales;
            }
            public Guid OrderId { get; }
            public int OrderNumber { get; }
            public bool IsRefund { get; }
            public IReadOnlyList<IChequeSale> Sales { get; }
        }

        #endregion
    }

    /// <summary>
    /// The host's view manager: the keyboard answers with the texts its caller queued (none queued
    /// means the cashier cancelled), the permission popup with the PINs queued.
    /// </summary>
    public sealed class HostViewManager : IViewManager
    {
        private readonly FrontHost _host;

        internal HostViewManager(FrontHost host) => _host = host;

        public Queue<string> KeyboardInput { get; } = new Queue<string>();

        public Queue<string> PinInput { get; } = new Queue<string>();

        /// <summary>
        /// ShowKeyboard shows no keyboard here, unlike the real host, where the cashier types the
        /// text; it ignores the title, initialText, isMultiline, capitalize and isPassword
        /// arguments. Only maxLength has any effect: it cuts a queued text that is longer than it,
        /// so a queued "123456" with maxLength 4 comes back as "1234".
        /// </summary>
        public string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength, bool capitalize, bool isPassword)
        {
            if (KeyboardInput.Count == 0)
                return null;
            var text = KeyboardInput.Dequeue();
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        /// <summary>
        /// No popup is shown here, unlike the real host, and the title is dropped; the message is
        /// only kept in Messages and printed as a "popup" line.
        /// </summary>
        public void ShowClosePopup(string title, string message) => _host.Keep("popup", message);

        /// <summary>
        /// The permission code and ignoreCurrentUser are ignored, so no permission is checked here,
        /// unlike the real host. The first queued PIN is used up, and its user is returned; the
        /// result is null when no PIN is queued or the PIN matches no user added with AddUser.
        /// </summary>
        public IUser ShowCheckPermissionPopup(string permissionCode, bool ignoreCurrentUser)
        {
            return PinInput.Count == 0 ? null : _host.FindUserByPin(PinInput.Dequeue());
        }
    }
}
