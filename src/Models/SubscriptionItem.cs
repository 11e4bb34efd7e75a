/*
 * Subscription entry whose properties carry JSON names for serialization. Create derives the end
 * time and days left from a start time and a period in days. Days left is worked out against the
 * current clock when the object is created, so it is not updated later.
 */
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using System;

namespace Plugin.SailPlay.App.Models
{
    public class SubscriptionItem
    {
        #region Public - Properties

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("period")]
        public int Period { get; set; }

        [JsonProperty("start_time")]
        public DateTimeOffset StartTime { get; set; }

        [JsonProperty("days_left")]
        public int DaysLeft { get; set; }

        [JsonProperty("end_time")]
        public DateTimeOffset EndTime { get; set; }

        #endregion Public - Properties

        #region Public - Methods

        public static SubscriptionItem Create(Clients.SailPlay.Models.MarketingAction action, UserTag tag)
        {
            // The period comes from the action's "period" attribute via int.Parse, which throws if
            // the attribute is missing or not an integer. The start time is the tag's creation
            // date.
            return Create(action.Name, action.Description, int.Parse(action.Attributes["period"]), tag.CreateDate);
        }

        public static SubscriptionItem Create(string name, string description, int period, DateTimeOffset startTime)
        {
            var endTime = startTime.AddDays(period);
            // TimeSpan.Days truncates toward zero. A subscription started 10.5 days ago with
            // period 30 has 19.5 days left, so DaysLeft is 19. Half a day after expiry it is 0,
            // and it goes negative only after a full day.
            var daysLeft = (endTime - DateTimeOffset.Now).Days;

            return new SubscriptionItem()
            {
                Name = name,
                Description = description,
                Period = period,
                StartTime = startTime,
                EndTime = endTime,
                DaysLeft = daysLeft
            };
        }

        #endregion Public - Methods
    }
}
