/*
 * Declares order templates kept both locally and on the server: local upsert, listing with rows
 * and finding the last updated one, plus async server fetch since a date, create from an order
 * confirmation, update and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;

namespace OrderCentral.Xamarin.Services.Abstractions
{
	public interface IOrderTemplateService
	{
		OrderTemplate LastUpdated();

		Task<ServiceResult<List<OrderTemplate>>> GetFromServerAsync(System.DateTime lastUpdated);

		RepositoryResult<OrderTemplate> Upsert(OrderTemplate template);

		IList<OrderTemplate> GetAllWithRows();

		Task<ServiceResult<OrderTemplate>> CreateAsync(OrderConfirmation confirmation);

		Task<ServiceResult<bool>> UpdateAsync(OrderTemplate template);

		Task<ServiceResult<bool>> DeleteAsync(OrderTemplate template);

		void ClearAllLocalData();
	}
}
