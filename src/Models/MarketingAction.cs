/*
 * Holds the description text of a marketing action, which is its only property.
 */
namespace Plugin.SailPlay.App.Models
{
    public class MarketingAction
    {
        #region Public - Properties

        public string Description { get; set; }

        #endregion Public - Properties
    }
}
