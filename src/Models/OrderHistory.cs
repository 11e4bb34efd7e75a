/*
 * Data row for one past order: a numeric Id plus date, time, order number and price, all kept as
 * ready-made strings.
 */
namespace Plugin.SailPlay.App.Models
{
    public class OrderHistory
    {
        #region Public - Properties

        public int Id { get; set; }

        public string Date { get; set; }
        public string Time { get; set; }
        public string OrderNum { get; set; }
        public string OrderPrice { get; set; }

        #endregion Public - Properties
    }
}
