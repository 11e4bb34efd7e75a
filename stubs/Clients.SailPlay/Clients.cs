// Stand-in for the SailPlay loyalty service and its client library (neither is to be had here): the
// clients answer from one in-memory service per data file, read from the JSON file that
// SailPlayConfig.Server names. Guests, SMS codes, promo codes, marketing actions, cart calculation,
// purchases and their returns, check-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace Clients.SailPlay.Clients
{
    public class UserClient : IUserClient
    {
        private readonly SailPlayService _service;

        public UserClient(SailPlayConfig config) => _service = SailPlayService.For(config.Server);

        public RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userId, int? loyaltyContextId = null)
            => _service.Run("users/info", () => _service.GetUser(userId.Key, userId.Value?.ToString()));

        public RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIds)
            => _service.Run("users/add", () => _service.CreateUser(Value(userIds, UserIdParam.Phone), Value(userIds, UserIdParam.Card)));

        public RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUser, KeyValuePair<ToUserParam, object> toUser)
            => _service.Run("users/merge", () => _service.MergeUsers(
                fromUser.Key == FromUserParam.Phone ? UserIdParam.Phone : UserIdParam.Card, fromUser.Value?.ToString(),
                toUser.Key == ToUserParam.Phone ? UserIdParam.Phone : UserIdParam.Card, toUser.Value?.ToString()));

        public RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userId, Dictionary<UpdateUserParam, object> values)
            => _service.Run("users/update", () => _service.UpdateUser(userId.Key, userId.Value?.ToString(), values));

        public RestResponse<UserData> CheckinStart(string phone) => _service.Run("checkin/start", () => _service.Checkin(phone, true));

        public RestResponse<UserData> CheckinStop(string phone) => _service.Run("checkin/stop", () => _service.Checkin(phone, false));

        private static string Value(Dictionary<UserIdParam, object> values, UserIdParam key)
            => values.TryGetValue(key, out var value) ? value?.ToString() : null;
    }

    public class SenderClient : ISenderClient
    {
        private readonly SailPlayService _service;

        public SenderClient(SailPlayConfig config) => _service = SailPlayService.For(config.Server);

        public RestResponse<SmsCodeData> SendSmsCode(string phone) => _service.Run("sms/send", () => _service.SendSmsCode(phone));
    }

    public class PromocodeClient : IPromocodeClient
    {
        private readonly SailPlayService _service;

        public PromocodeClient(SailPlayConfig config) => _service = SailPlayService.For(config.Server);

        public RestResponse<PromocodesData> SearchPromocode(string promocode, KeyValuePair<UserIdParam, object> userId)
        {
            var data = _service.SearchPromocode(promocode, userId.Value?.ToString());
            return SailPlayService.Respond("promocodes/search", data, data.Promocodes.Count == 0 ? HttpStatusCode.NotFound : HttpStatusCode.OK);
        }
    }

    public class PurchaseClient : IPurchaseClient
    {
        private readonly SailPlayService _service;

        public PurchaseClient(SailPlayConfig config) => _service = SailPlayService.For(config.Server);

        public RestResponse<MarketingActionCalcData> MarketingActionsCalc(PurchaseRequest request)
            => _service.Run("marketing-actions/calc", () => _service.Calculate(request));

        public RestResponse<PurchaseData> NewPurchase(PurchaseRequest request) => _service.Run("purchases/new", () => _service.NewPurchase(request));

        public RestResponse<PurchaseData> ReturnPurchase(string orderNum) => _service.Run("purchases/return", () => _service.ReturnPurchase(orderNum));
    }

    /// <summary>The loyalty service in memory, one per data file.</summary>
    public sealed class SailPlayService
    {
        private static readonly ConcurrentDictionary<string, SailPlayService> Services = new ConcurrentDictionary<string, SailPlayService>();
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        private readonly object _sync = new object();
        private readonly ServiceData _data;
        private readonly Dictionary<string, string> _smsCodes = new Dictionary<string, string>();
        private readonly HashSet<string> _checkedIn = new HashSet<string>();
        private readonly Random _random = new Random();

        private SailPlayService(string path)
        {
            _data = JsonConvert.DeserializeObject<ServiceData>(File.ReadAllText(path), JsonSettings);
        }

        public static SailPlayService For(string path) => Services.GetOrAdd(Path.GetFullPath(path), key => new SailPlayService(key));

        /// <summary>The purchases made, with what they wrote off and accrued.</summary>
        public IReadOnlyList<PurchaseRecord> Purchases { get { lock (_sync) return _data.Purchases.ToList(); } }

        public bool IsCheckedIn(string phone) { lock (_sync) return _checkedIn.Contains(phone); }

        /// <summary>
        /// Responses are made in memory with ResponseStatus always Completed and Content
        /// re-serialized from the data. The transport errors and timeouts that a real RestSharp
        /// request reports as ResponseStatus.Error or TimedOut never occur here.
        /// </summary>
        internal static RestResponse<T> Respond<T>(string resource, T data, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return new RestResponse<T>(new RestRequest(resource))
            {
                StatusCode = statusCode,
                IsSuccessStatusCode = (int)statusCode >= 200 && (int)statusCode < 300,
                ResponseStatus = ResponseStatus.Completed,
                Data = data,
                Content = JsonConvert.SerializeObject(data, JsonSettings)
            };
        }

        internal RestResponse<T> Run<T>(string resource, Func<T> action) where T : BaseResponse
        {
            lock (_sync) return Respond(resource, action());
        }

        internal UserData GetUser(UserIdParam by, string id)
        {
            var user = Find(by, id);
            return user == null ? Error<UserData>("User not found") : ToUserData(user);
        }

        internal UserData CreateUser(string phone, string card)
        {
            if (string.IsNullOrWhiteSpace(phone) && string.IsNullOrWhiteSpace(card))
                return Error<UserData>("A phone or a card is needed");
            if (Find(UserIdParam.Phone, phone) != null || Find(UserIdParam.Card, card) != null)
                return Error<UserData>("User already exists");
            var user = new UserRecord { Phone = string.IsNullOrWhiteSpace(phone) ? null : phone };
            if (!string.IsNullOrWhiteSpace(card))
                user.Cards.Add(card);
            _data.Users.Add(user);
            return ToUserData(user);
        }

        internal UserData MergeUsers(UserIdParam fromBy, string fromId, UserIdParam toBy, string toId)
        {
            var from = Find(fromBy, fromId);
            var to = Find(toBy, toId);
            if (from == null || to == null || from == to)
                return Error<UserData>("Users to merge not found");
            to.Cards.AddRange(from.Cards);
            to.Points += from.Points;
            to.History.AddRange(from.History);
            _data.Users.Remove(from);
            return ToUserData(to);
        }

        internal UserData UpdateUser(UserIdParam by, string id, Dictionary<UpdateUserParam, object> values)
        {
            var user = Find(by, id);
            if (user == null)
                return Error<UserData>("User not found");
            foreach (var value in values)
            {
                switch (value.Key)
                {
                    case UpdateUserParam.FirstName: user.FirstName = value.Value?.ToString(); break;
                    case UpdateUserParam.LastName: user.LastName = value.Value?.ToString(); break;
                    case UpdateUserParam.MiddleName: user.MiddleName = value.Value?.ToString(); break;
                    case UpdateUserParam.Gender: user.Sex = value.Value is Gender gender ? gender : Gender.None; break;
                    case UpdateUserParam.BirthdayDate:
                        user.BirthDate = value.Value == null ? (DateTime?)null : DateTime.Parse(value.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
            return ToUserData(user);
        }

        internal UserData Checkin(string phone, bool start)
        {
            var user = Find(UserIdParam.Phone, phone);
            if (user == null)
                return Error<UserData>("User not found");
            if (start)
                _checkedIn.Add(phone);
            else
                _checkedIn.Remove(phone);
            return ToUserData(user);
        }

        internal SmsCodeData SendSmsCode(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return Error<SmsCodeData>("No phone");
            var code = _random.Next(0, 10000).ToString("D4");
            _smsCodes[phone] = code;
            return new SmsCodeData { SmsCode = code };
        }

        internal PromocodesData SearchPromocode(string number, string phone)
        {
            lock (_sync)
            {
                var promocodes = _data.Promocodes
                    .Where(item => item.Number.Equals(number ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                    .Select(item => new Promocode { Number = item.Number, CanBeApplied = CanBeApplied(item, phone) })
                    .ToList();
                return new PromocodesData { Promocodes = promocodes };
            }
        }

        internal MarketingActionCalcData Calculate(PurchaseRequest request)
        {
            return new MarketingActionCalcData { Cart = CalculateCart(request) };
        }

        internal PurchaseData NewPurchase(PurchaseRequest request)
        {
            if (_data.Purchases.Any(item => item.OrderNum == request.OrderNum))
                return Error<PurchaseData>("Purchase already exists");
            var user = Find(UserIdParam.Phone, request.Phone);
            if (user == null)
                return Error<PurchaseData>("User not found");
            var cart = CalculateCart(request);
            var accrued = (int)Math.Floor((cart.TotalPrice - cart.TotalDiscount - cart.DiscountPoints) * _data.AccrualPercent / 100m);
            user.Points += accrued - cart.DiscountPoints;
            user.History.Add(new HistoryItem { Action = "purchase", ActionDate = DateTime.Now, OrderNum = request.OrderNum, Price = cart.TotalPrice - cart.TotalDiscount, PointsDelta = accrued - cart.DiscountPoints });
            var purchase = new PurchaseRecord { OrderNum = request.OrderNum, Phone = user.Phone, Promocode = request.Promocode, Total = cart.TotalPrice, Discount = cart.TotalDiscount, PointsWrittenOff = cart.DiscountPoints, PointsAccrued = accrued };
            _data.Purchases.Add(purchase);
            return new PurchaseData { OrderNum = purchase.OrderNum, PointsWrittenOff = purchase.PointsWrittenOff, PointsAccrued = accrued };
        }

        internal PurchaseData ReturnPurchase(string orderNum)
        {
            var purchase = _data.Purchases.FirstOrDefault(item => item.OrderNum == orderNum && !item.Returned);
            if (purchase == null)
                return Error<PurchaseData>("Purchase not found");
            purchase.Returned = true;
            var user = Find(UserIdParam.Phone, purchase.Phone);
            if (user != null)
            {
                user.Points += purchase.PointsWrittenOff - purchase.PointsAccrued;
                user.History.Add(new HistoryItem { Action = "purchase_return", ActionDate = DateTime.Now, OrderNum = orderNum, Price = -(purchase.Total - purchase.Discount), PointsDelta = purchase.PointsWrittenOff - purchase.PointsAccrued });
            }
            return new PurchaseData { OrderNum = orderNum, PointsWrittenOff = -purchase.PointsWrittenOff, PointsAccrued = -purchase.PointsAccrued };
        }

        private Cart CalculateCart(PurchaseRequest request)
        {
            var total = request.Positions.Sum(item => item.Price * item.Quantity);
            var promocode = _data.Promocodes.FirstOrDefault(item => item.Number.Equals(request.Promocode ?? string.Empty, StringComparison.OrdinalIgnoreCase));
            var discount = promocode != null && CanBeApplied(promocode, request.Phone) ? Math.Round(total * promocode.DiscountPercent / 100m, 2) : 0m;
            var user = Find(UserIdParam.Phone, request.Phone);
            var maxPoints = user == null ? 0 : Math.Min(user.Points, (int)Math.Floor((total - discount) * _data.MaxPointsPercent / 100m));
            return new Cart
            {
                TotalPrice = total,
                TotalDiscount = discount,
                TotalDiscountPointsMaxForUser = maxPoints,
                DiscountPoints = Math.Max(0, Math.Min(request.Points, maxPoints))
            };
        }

        private static bool CanBeApplied(PromocodeRecord promocode, string phone)
            => promocode.Active && (promocode.Phones.Count == 0 || promocode.Phones.Contains(phone));

        private UserRecord Find(UserIdParam by, string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return null;
            return by == UserIdParam.Phone
                ? _data.Users.FirstOrDefault(user => user.Phone == id)
                : _data.Users.FirstOrDefault(user => user.Cards.Contains(id));
        }

        /// <summary>A copy of the guest's record as the service answers it, with the programme's actions.</summary>
        private UserData ToUserData(UserRecord user)
        {
            var userData = JsonConvert.DeserializeObject<UserData>(JsonConvert.SerializeObject(user, JsonSettings), JsonSettings);
            userData.OriginUserId = user.Cards.FirstOrDefault();
            userData.MarketingActions = _data.MarketingActions.ToList();
            return userData;
        }

        private static T Error<T>(string message) where T : BaseResponse, new() => new T { Status = ResponceStatus.Error, Message = message };

        public sealed class PurchaseRecord
        {
            public string OrderNum { get; set; }
            public string Phone { get; set; }
            public string Promocode { get; set; }
            public decimal Total { get; set; }
            public decimal Discount { get; set; }
            public int PointsWrittenOff { get; set; }
            public int PointsAccrued { get; set; }
            public bool Returned { get; set; }
        }

        /// <summary>A guest as the service keeps one: the answer's fields and the guest's cards.</summary>
        private sealed class UserRecord : UserData
        {
            public List<string> Cards { get; set; } = new List<string>();
        }

        private sealed class PromocodeRecord
        {
            public string Number { get; set; }
            public decimal DiscountPercent { get; set; }
            public bool Active { get; set; } = true;
            public List<string> Phones { get; set; } = new List<string>();
        }

        private sealed class ServiceData
        {
            public decimal MaxPointsPercent { get; set; }
            public decimal AccrualPercent { get; set; }
            public List<UserRecord> Users { get; set; } = new List<UserRecord>();
            public List<PromocodeRecord> Promocodes { get; set; } = new List<PromocodeRecord>();
            public List<MarketingAction> MarketingActions { get; set; } = new List<MarketingAction>();
            public List<PurchaseRecord> Purchases { get; set; } = new List<PurchaseRecord>();
        }
    }
}
