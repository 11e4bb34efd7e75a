// Stand-in for the MTS Premium partner programme's service and client library (neither is to be had
// here): the client answers from one in-memory service per data file, read from the JSON file that
// MtsConfig.Server names. Bonus links and their statuses, locations with their address and token, and
// the closed orders reported.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using LazyCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace Clients.MtsPremium.Enum
{
    public enum PremiumStatus
    {
        None,
        Success,
        Failed,
        NotFound
    }
}

namespace Clients.MtsPremium.Interfaces
{
    public interface IMtsConfig
    {
        string Server { get; set; }
        string AuthorizationToken { get; set; }
        string LocationId { get; set; }
    }

    public interface IPremiumClient
    {
        RestResponse<PremiumStatusData> GetPremiumStatus(Guid bonusLinkId);
        RestResponse<LocationData> GetLocationData(string locationId);
        RestResponse<OrderReportData> SendOrder(OrderReport order);
    }
}

namespace Clients.MtsPremium.Models
{
    public class MtsConfig : IMtsConfig
    {
        /// <summary>Where the service is; this stand-in reads its data from the JSON file at this path.</summary>
        public string Server { get; set; }
        public string AuthorizationToken { get; set; }
        public string LocationId { get; set; }

        public static MtsConfig Default => new MtsConfig { Server = "https://premium.mts.example", AuthorizationToken = string.Empty, LocationId = string.Empty };
    }

    public class PremiumStatusData
    {
        public PremiumStatus Status { get; set; }
    }

    public class LocationData
    {
        public string LocationId { get; set; }
        public string Address { get; set; }
    }

    /// <summary>A closed order of a guest whose bonus link was accepted.</summary>
    public class OrderReport
    {
        public string OrderId { get; set; }
        public int Number { get; set; }
        public decimal Sum { get; set; }
        public DateTime CloseTime { get; set; }
    }

    public class OrderReportData
    {
        public string OrderId { get; set; }
        public bool Accepted { get; set; }
    }
}

namespace Clients.MtsPremium.Helpers
{
    public static class BonusLinkHelper
    {
        private static readonly Regex GuidInLink = new Regex(@"^https?://\S+/([0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})/?$");

        /// <summary>The Guid that ends a bonus link; Guid.Empty when the text is no such link.</summary>
        public static Guid GetGuidFromLink(string link)
        {
            var match = GuidInLink.Match(link?.Trim() ?? string.Empty);
            return match.Success ? Guid.Parse(match.Groups[1].Value) : Guid.Empty;
        }
    }
}

namespace Clients.MtsPremium.Clients
{
    public class PremiumClient : IPremiumClient
    {
        private readonly IMtsConfig _config;
        private readonly IAppCache _cache;
        private readonly PremiumService _service;

        public PremiumClient(IMtsConfig config, IAppCache cache = null)
        {
            _config = config;
            _cache = cache;
            _service = PremiumService.For(config.Server);
        }

        public RestResponse<PremiumStatusData> GetPremiumStatus(Guid bonusLinkId)
        {
            var status = _service.GetStatus(bonusLinkId);
            return Respond("bonus-links/status", new PremiumStatusData { Status = status }, status == PremiumStatus.NotFound ? HttpStatusCode.NotFound : HttpStatusCode.OK);
        }

        /// <summary>Refused (401, no data) unless the token is the location's; an answer is cached for a minute.</summary>
        public RestResponse<LocationData> GetLocationData(string locationId)
        {
            LocationData Load() => _service.GetLocation(locationId, _config.AuthorizationToken);
            var location = _cache == null ? Load() : _cache.GetOrAdd($"mts-location:{locationId}:{_config.AuthorizationToken}", Load, DateTimeOffset.Now.AddMinutes(1));
            return Respond("locations", location, location == null ? HttpStatusCode.Unauthorized : HttpStatusCode.OK);
        }

        public RestResponse<OrderReportData> SendOrder(OrderReport order)
        {
            var accepted = _service.Report(_config.LocationId, _config.AuthorizationToken, order);
            return Respond("orders", accepted ? new OrderReportData { OrderId = order.OrderId, Accepted = true } : null, accepted ? HttpStatusCode.OK : HttpStatusCode.Unauthorized);
        }

        /// <summary>
        /// Every answer here is built in memory with ResponseStatus.Completed and no HTTP call. A
        /// real RestSharp request reports transport failures as ResponseStatus.Error or TimedOut,
        /// but callers of this client never see those.
        /// </summary>
        private static RestResponse<T> Respond<T>(string resource, T data, HttpStatusCode statusCode)
        {
            var success = statusCode == HttpStatusCode.OK;
            return new RestResponse<T>(new RestRequest(resource))
            {
                StatusCode = statusCode,
                IsSuccessStatusCode = success,
                ResponseStatus = ResponseStatus.Completed,
                Data = success ? data : default,
                Content = success ? JsonConvert.SerializeObject(data) : string.Empty
            };
        }
    }

    /// <summary>The partner programme's service in memory, one per data file.</summary>
    public sealed class PremiumService
    {
        private static readonly ConcurrentDictionary<string, PremiumService> Services = new ConcurrentDictionary<string, PremiumService>();

        private readonly object _sync = new object();
        private readonly ServiceData _data;
        private readonly List<(string LocationId, OrderReport Order)> _reports = new List<(string, OrderReport)>();

        private PremiumService(string path)
        {
            var settings = new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() } };
            _data = JsonConvert.DeserializeObject<ServiceData>(File.ReadAllText(path), settings);
        }

        public static PremiumService For(string path) => Services.GetOrAdd(Path.GetFullPath(path), key => new PremiumService(key));

        /// <summary>The closed orders reported, with the location that reported each.</summary>
        public IReadOnlyList<(string LocationId, OrderReport Order)> Reports { get { lock (_sync) return _reports.ToList(); } }

        internal PremiumStatus GetStatus(Guid bonusLinkId)
        {
            lock (_sync) return _data.BonusLinks.FirstOrDefault(item => item.Id == bonusLinkId)?.Status ?? PremiumStatus.NotFound;
        }

        internal LocationData GetLocation(string locationId, string token)
        {
            lock (_sync)
            {
                var location = Authorize(locationId, token);
                return location == null ? null : new LocationData { LocationId = location.Id, Address = location.Address };
            }
        }

        internal bool Report(string locationId, string token, OrderReport order)
        {
            lock (_sync)
            {
                if (Authorize(locationId, token) == null)
                    return false;
                _reports.Add((locationId, order));
                return true;
            }
        }

        private LocationRecord Authorize(string locationId, string token)
            => _data.Locations.FirstOrDefault(item => item.Id == locationId && !string.IsNullOrEmpty(token) && item.Token == token);

        private sealed class LocationRecord
        {
            public string Id { get; set; }
            public string Token { get; set; }
            public string Address { get; set; }
        }

        private sealed class BonusLinkRecord
        {
            public Guid Id { get; set; }
            public PremiumStatus Status { get; set; }
        }

        private sealed class ServiceData
        {
            public List<LocationRecord> Locations { get; set; } = new List<LocationRecord>();
            public List<BonusLinkRecord> BonusLinks { get; set; } = new List<BonusLinkRecord>();
        }
    }
}
