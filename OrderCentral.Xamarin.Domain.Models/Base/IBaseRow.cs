/*
 * Common shape of orders, label orders and inventories and of their rows, so the same calls can
 * search and edit lines by item on any of them.
 */
using System;
using System.Collections.Generic;

namespace OrderCentral.Xamarin.Domain.Models.Base
{
    public interface IBaseOrder
    {
        DateTimeOffset Created { get; set; }
        IList<IBaseRow> Rows { get; set; }

        bool ContainsItem(Item item);
        IBaseRow GetRowByItem(Item item);
        DateTimeOffset DeliveryDate { get; set; }
    }

    public interface IBaseRow
    {
        DateTime Created { get; set; }
        Item Item { get; set; }
        double Quantity { get; set; }
        bool IsUpdatingQty { get; set; }
        string ItemId { get; set; }
    }
}
