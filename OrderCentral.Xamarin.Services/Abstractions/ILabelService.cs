/*
 * Declares handling of label orders: creating one for a delivery date, adding, saving and deleting
 * its rows, updating and deleting orders, and sending one by id to get a confirmation. Sent orders
 * can be listed, and all data can be cleared.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models.Label;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface ILabelService
    {
        Task<ServiceResult<LabelOrderConfirmation>> SendLabelOrder(int labelOrderId);

		RepositoryResult<LabelRow> SaveLabelRow(LabelRow row);

		RepositoryResult<LabelOrder> CreateLabelOrder(DateTime deliveryDate);

		IList<LabelOrder> GetAllActiveLabelOrders();

		IList<LabelOrder> GetAllActiveLabelOrderHeaders();

		LabelOrder Get(int labelOrderId);

		void AddOrderRowToOrder(LabelOrder order, LabelRow row, bool shouldSaveToDB);

		bool UpdateLabelOrder(LabelOrder order);

		LabelOrder DeleteRowFromOrder(LabelOrder order, LabelRow row);

		IList<LabelOrder> GetAllSent();

		void DeleteLabelOrder(LabelOrder order);

		void DeleteAll();
    }
}
