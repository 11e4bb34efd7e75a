/*
 * Data row for a guest's points history. The nullable points change and balance each have a string
 * property that formats them through the localized string_delta_points pattern.
 */
using Plugin.SailPlay.App.Helpers;
using System;

namespace Plugin.SailPlay.App.Models
{
    public class PointsHistory
    {
        #region Public - Properties

        public int Id { get; set; }

        public DateTime? DateTime { get; set; }

        public string Name { get; set; }
        public string Action { get; set; }

        public string OrderNum { get; set; }

        public int? DeltaPoints { get; set; }

        public string DeltaPointsString
        {
            // Empty when DeltaPoints is null. Otherwise the value is inserted into the localized
            // pattern, which is looked up again on each read.
            get => DeltaPoints.HasValue ? string.Format(CultureHelper.GetCultureString("string_delta_points"), DeltaPoints) : string.Empty;
        }

        public string Title { get; set; }
        public string Description { get; set; }

        public int? CurrentPointBalance { get; set; }

        public string CurrentPointBalanceString
        {
            // Formats the balance with the same string_delta_points pattern as the points change
            // and is empty when no balance is set.
            get => CurrentPointBalance.HasValue ? string.Format(CultureHelper.GetCultureString("string_delta_points"), CurrentPointBalance) : string.Empty;
        }

        public PointsHistory()
        {
        }

        #endregion Public - Properties
    }
}
