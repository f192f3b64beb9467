/*
 * Declares sync jobs that pull items, store items, item images, modules, order and inventory
 * history, and order templates, plus one that sends the client log; each returns a ServiceResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IUpdateService
    {
        /// <summary>
        /// The three item updates take an IProgress&lt;int&gt; to report progress and a
        /// CancellationToken to stop early.
        /// </summary>
        Task<ServiceResult<int>> UpdateItems(IProgress<int> progress, CancellationToken ct);

        Task<ServiceResult<int>> UpdateStoreItems(IProgress<int> progress, CancellationToken ct);

        Task<ServiceResult<int>> UpdateItemImages(IProgress<int> progress, CancellationToken ct);

        Task<ServiceResult<bool>> SendClientLog();

        Task<ServiceResult<int>> UpdateModules();

        Task<ServiceResult<int>> UpdateModulesBackgroundTask();

        Task<ServiceResult<int>> UpdateOrderHistory();

        Task<ServiceResult<int>> UpdateInventoryHistory();

        Task<ServiceResult<bool>> UpdateOrderTemplates();
    }
}
