/*
 * Declares the order workflow: create an order for a delivery date, either empty or from a
 * template, then add, copy, find and remove rows by item, save and update it, and send it by id
 * for an OrderConfirmation. Confirmations form the history and can rebuild a new order or be
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;

namespace OrderCentral.Xamarin.Services.Abstractions
{
	public interface IOrderService
	{
		Task<ServiceResult<OrderConfirmation>> SendOrder(int orderId);

		RepositoryResult<OrderRow> SaveOrderRow(OrderRow row);

		RepositoryResult<Order> CreateOrder(DateTime deliveryDate);

		RepositoryResult<Order> CreateOrderFromTemplate(DateTime deliveryDate, OrderTemplate template);

		IList<Order> GetAllActiveOrders();

		IList<Order> GetAllActiveOrderHeaders();

		IList<OrderConfirmation> GetHistory();

		Order Get(int orderId);

		bool ContainsItem(Order order, Item item);

		bool UpdateOrder(Order order);

		OrderRow CreateCopy(OrderRow toCopy);

		/// <summary>
		/// quantity defaults to 1 when it is left out.
		/// </summary>
		OrderRow CreateEmptyRow(Item item, int quantity = 1);

		OrderRow GetByItem(Order order, Item item);

		/// <summary>
		/// shouldSaveToDB chooses whether the row is also persisted.
		/// </summary>
		void AddOrderRowToOrder(Order order, OrderRow row, bool shouldSaveToDB);

		Order DeleteRowFromOrder(Order order, OrderRow row);

		Order CreateOrderFromConfirmation(OrderConfirmation confirmation);

		void DeleteOrder(Order order);

		void DeleteAll();

        void UpdateOrderConfirmation(OrderConfirmation confirmation);
	}
}
