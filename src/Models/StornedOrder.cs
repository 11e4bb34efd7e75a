/*
 * Holds an order's Guid id, its number and a read-only list of StornedOrderItem entries.
 */
using System;
using System.Collections.ObjectModel;

namespace Plugin.SailPlay.App.Models
{
    public class StornedOrder
    {
        #region Public - Properties

        public Guid Id { get; set; }
        public int Number { get; set; }

        public ReadOnlyCollection<StornedOrderItem> Items { get; set; }

        #endregion Public - Properties
    }
}
