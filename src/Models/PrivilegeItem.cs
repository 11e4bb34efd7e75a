/*
 * Data for one privilege line: a description, a count and a prefix text shown with the count.
 */
namespace Plugin.SailPlay.App.Models
{
    public class PrivilegeItem
    {
        #region Public - Properties

        public string Description { get; set; }

        public string CountPrefix { get; set; }
        public int Count { get; set; }

        #endregion Public - Properties
    }
}
