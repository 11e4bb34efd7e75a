/*
 * Holds only the Guid Id of one StornedOrderItem entry.
 */
using System;

namespace Plugin.SailPlay.App.Models
{
    public class StornedOrderItem
    {
        #region Public - Properties

        public Guid Id { get; set; }

        #endregion Public - Properties
    }
}
