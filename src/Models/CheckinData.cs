using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// The guest checked in on an order, as kept on the order. The rest of the guest's data (tags,
    /// histories, privileges, actions, products) is asked of the loyalty service when it is read.
    /// </summary>
    public class CheckinData
    {
        /// <summary>
        /// The guest's data, asked of the loyalty service on first read and kept for this instance
        /// once an answer came (a failed ask is tried again on the next read).
        /// </summary>
        private readonly Lazy<UserData> _userData;

        public CheckinData()
        {
            _userData = new Lazy<UserData>(LoadUserData, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        #region Public - Properties

        public string UserPhone { get; set; }

        /// <summary>
        /// The guest's card number.
        /// </summary>
        public string OriginId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public int TotalPoints { get; set; }

        #endregion Public - Properties

        #region Public - Methods

        /// <summary>
        /// Builds the check-in data of a guest; with checkin the loyalty service is also told that
        /// the guest checked in, the counterpart of UserClient.CheckinStop.
        /// </summary>
        public static CheckinData Parse(UserData userData, bool checkin = true)
        {
            if (checkin && !string.IsNullOrWhiteSpace(userData.Phone))
            {
                PluginContext.UserClient.CheckinStart(userData.Phone);
            }

            return new CheckinData()
            {
                UserPhone = userData.Phone,
                OriginId = userData.OriginUserId,
                FirstName = userData.FirstName,
                LastName = userData.LastName,
                MiddleName = userData.MiddleName,
                TotalPoints = userData.Points
            };
        }

        public IEnumerable<string> GetTags()
        {
            return _userData.Value.Tags.Select(tag => tag.Name);
        }

        /// <summary>
        /// The entries that changed the guest's points, newest first, each with the balance after
        /// it.
        /// </summary>
        public IEnumerable<PointsHistory> GetPointsHistory()
        {
            var userData = _userData.Value;
            var balance = userData.Points;
            var id = 0;

            foreach (var item in userData.History.Where(item => item.PointsDelta.HasValue).OrderByDescending(item => item.ActionDate))
            {
                yield return new PointsHistory()
                {
                    Id = ++id,
                    DateTime = item.ActionDate,
                    Name = item.Name,
                    Action = item.Action,
                    OrderNum = item.OrderNum,
                    DeltaPoints = item.PointsDelta,
                    Title = item.Name ?? item.Action,
                    Description = item.OrderNum,
                    CurrentPointBalance = balance
                };

                balance -= item.PointsDelta.Value;
            }
        }

        /// <summary>
        /// The guest's purchases, newest first.
        /// </summary>
        public IEnumerable<OrderHistory> GetOrdersHistory()
        {
            return _userData.Value.History
                .Where(item => item.Action == "purchase")
                .OrderByDescending(item => item.ActionDate)
                .Select((item, index) => new OrderHistory()
                {
                    Id = index + 1,
                    Date = item.ActionDate.ToString("dd.MM.yyyy"),
                    Time = item.ActionDate.ToString("HH:mm"),
                    OrderNum = item.OrderNum,
                    OrderPrice = item.Price?.ToString("0.00")
                });
        }

        public IEnumerable<PrivilegeItem> GetPrivilege()
        {
            return _userData.Value.Privileges.Select(item => new PrivilegeItem()
            {
                Description = item.Description,
                CountPrefix = "x",
                Count = item.Count
            });
        }

        /// <summary>
        /// The marketing actions with a period that the guest joined: each is matched to the guest's
        /// tag of the same name, which tells when it started.
        /// </summary>
        public IEnumerable<SubscriptionItem> GetSubscriptions()
        {
            var userData = _userData.Value;

            return userData.MarketingActions
                .Where(action => action.Attributes?.ContainsKey("period") == true)
                .Join(userData.Tags, action => action.Name, tag => tag.Name, SubscriptionItem.Create)
                .ToList();
        }

        public IEnumerable<Product> GetFavoriteProducts() => ParseProducts(_userData.Value.FavoriteProducts);

        public IEnumerable<Product> GetRecommendationProducts() => ParseProducts(_userData.Value.RecommendedProducts);

        public IEnumerable<Product> GetBonusProducts() => ParseProducts(_userData.Value.BonusProducts);

        /// <summary>
        /// The marketing actions open to the guest that are not subscriptions.
        /// </summary>
        public IEnumerable<MarketingAction> GetPersonalActions()
        {
            return _userData.Value.MarketingActions
                .Where(action => action.Attributes?.ContainsKey("period") != true)
                .Select(action => new MarketingAction() { Description = action.Description });
        }

        #endregion Public - Methods

        #region Private - Methods

        /// <summary>
        /// The guest's data as the loyalty service has it now, found by phone, or by card when there
        /// is no phone.
        /// </summary>
        private UserData LoadUserData()
        {
            var userId = string.IsNullOrWhiteSpace(UserPhone)
                ? new KeyValuePair<UserIdParam, object>(UserIdParam.Card, OriginId)
                : new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, UserPhone);

            var userData = PluginContext.UserClient.GetUserInfo(userId).Data;

            if (userData == null || userData.Status != ResponceStatus.Ok)
            {
                throw new InvalidOperationException($"The loyalty service has no guest {userId.Value}: {userData?.Message}");
            }

            return userData;
        }

        /// <summary>
        /// Products the terminal knows, in the given order; unknown ids are dropped.
        /// </summary>
        private static IEnumerable<Product> ParseProducts(IEnumerable<string> productIds)
        {
            return productIds
                .Select(id => Guid.TryParse(id, out var productId) ? Product.Parse(productId) : null)
                .Where(product => product != null)
                .ToList();
        }

        #endregion Private - Methods
    }
}
