// Stand-in for the SailPlay loyalty service's client library (not served by any registry here): its
// enums, request parameters, models and client interfaces, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using RestSharp;

namespace Clients.SailPlay.Enums
{
    public enum ResponceStatus
    {
        Ok,
        Error
    }

    public enum Gender
    {
        None,
        Male,
        Female
    }
}

namespace Clients.SailPlay.Params
{
    /// <summary>How a guest is identified; each second spelling is the same value as the first.</summary>
    public enum UserIdParam
    {
        Phone,
        PhoneNumber = Phone,
        Card,
        CardNumber = Card
    }

    public enum FromUserParam
    {
        Phone,
        Card
    }

    public enum ToUserParam
    {
        Phone,
        Card
    }

    public enum UpdateUserParam
    {
        FirstName,
        LastName,
        MiddleName,
        BirthdayDate,
        Gender
    }
}

namespace Clients.SailPlay.Models
{
    public class SailPlayConfig
    {
        /// <summary>Where the service is; this stand-in reads its data from the JSON file at this path.</summary>
        public string Server { get; set; }
        public string PinCode { get; set; }
        public string StoreDepartmentId { get; set; }
        public string StoreDepartmentKey { get; set; }
    }

    public class BaseResponse
    {
        public ResponceStatus Status { get; set; }
        public string Message { get; set; }
    }

    public class UserTag
    {
        public string Name { get; set; }
        public DateTimeOffset CreateDate { get; set; }
    }

    public class MarketingAction
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }

    public class Privilege
    {
        public string Description { get; set; }
        public int Count { get; set; }
    }

    /// <summary>One entry of a guest's history: a purchase, its return, or points given by hand.</summary>
    public class HistoryItem
    {
        public string Action { get; set; }
        public DateTime ActionDate { get; set; }
        public string Name { get; set; }
        public string OrderNum { get; set; }
        public decimal? Price { get; set; }
        public int? PointsDelta { get; set; }
    }

    public class UserData : BaseResponse
    {
        public string Phone { get; set; }
        public string OriginUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public Gender Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public int Points { get; set; }
        public List<UserTag> Tags { get; set; } = new List<UserTag>();
        public List<HistoryItem> History { get; set; } = new List<HistoryItem>();
        public List<Privilege> Privileges { get; set; } = new List<Privilege>();
        public List<MarketingAction> MarketingActions { get; set; } = new List<MarketingAction>();
        public List<string> FavoriteProducts { get; set; } = new List<string>();
        public List<string> RecommendedProducts { get; set; } = new List<string>();
        public List<string> BonusProducts { get; set; } = new List<string>();
    }

    public class SmsCodeData : BaseResponse
    {
        public string SmsCode { get; set; }
    }

    public class Promocode
    {
        public string Number { get; set; }
        public bool CanBeApplied { get; set; }
    }

    public class PromocodesData : BaseResponse
    {
        public List<Promocode> Promocodes { get; set; } = new List<Promocode>();
    }

    public class CartPosition
    {
        public string Sku { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>A cart to calculate or to buy: the guest, the promo code and the points to write off.</summary>
    public class PurchaseRequest
    {
        public string OrderNum { get; set; }
        public string Phone { get; set; }
        public string Promocode { get; set; }
        public int Points { get; set; }
        public List<CartPosition> Positions { get; set; } = new List<CartPosition>();
    }

    public class Cart
    {
        public decimal TotalPrice { get; set; }
        /// <summary>The discount in money that the marketing actions and the promo code give.</summary>
        public decimal TotalDiscount { get; set; }
        /// <summary>The most points the guest may write off for this cart.</summary>
        public int TotalDiscountPointsMaxForUser { get; set; }
        /// <summary>The points written off: those asked for, at most the maximum.</summary>
        public int DiscountPoints { get; set; }
    }

    public class MarketingActionCalcData : BaseResponse
    {
        public Cart Cart { get; set; }
    }

    public class PurchaseData : BaseResponse
    {
        public string OrderNum { get; set; }
        public int PointsWrittenOff { get; set; }
        public int PointsAccrued { get; set; }
    }
}

namespace Clients.SailPlay.Interfaces
{
    public interface IUserClient
    {
        RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userId, int? loyaltyContextId = null);
        RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIds);
        RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUser, KeyValuePair<ToUserParam, object> toUser);
        RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userId, Dictionary<UpdateUserParam, object> values);
        RestResponse<UserData> CheckinStart(string phone);
        RestResponse<UserData> CheckinStop(string phone);
    }

    public interface ISenderClient
    {
        RestResponse<SmsCodeData> SendSmsCode(string phone);
    }

    public interface IPromocodeClient
    {
        RestResponse<PromocodesData> SearchPromocode(string promocode, KeyValuePair<UserIdParam, object> userId);
    }

    public interface IPurchaseClient
    {
        RestResponse<MarketingActionCalcData> MarketingActionsCalc(PurchaseRequest request);
        RestResponse<PurchaseData> NewPurchase(PurchaseRequest request);
        RestResponse<PurchaseData> ReturnPurchase(string orderNum);
    }
}
