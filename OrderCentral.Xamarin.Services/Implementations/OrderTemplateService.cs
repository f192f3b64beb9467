/*
 * Keeps order templates in step between the ordering server, reached through an API proxy, and two
 * local repositories: one for template headers keyed by int and one for template rows keyed by
 * string. Every server request carries the store id and shared key from the settings service, and
 * local data is changed only after the server reports no error. Fetched templates are mapped from
 * DTOs but not stored; storing is left to Upsert, which replaces a template's rows as a whole on
 * update. Create, update and delete each send a one-template list, and their server and repository
 * work sits in try blocks that log failures and return them as failed results.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Extensions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    /// <summary>
    /// OrderTemplateService provide methods for accessing remote server versions of 
    /// order templates and comparing them to local values and updating local database
    /// </summary>
    public class OrderTemplateService : IOrderTemplateService
    {
        /// <summary>
        /// Built in the constructor from the REST repository rather than injected. Its server
        /// address is refreshed only in GetFromServerAsync, so the other server calls use the
        /// address it last held.
        /// </summary>
        private readonly IOrderCentralApiProxy orderCentralApiProxy;
        private readonly IRestRepository restRepository;
        private readonly IRepository<OrderTemplate, int> orderTemplateRepository;
        private readonly IRepository<OrderTemplateRow, string> orderTemplateRowRepository;
        private readonly ISettingsService settingsService;

        /// <summary>
        /// Logger scoped to this class. Every catch block writes its exception here before turning
        /// it into a failed result.
        /// </summary>
        private readonly ILogger logger = LogManager.ForContext<OrderTemplateService>();

        /// <summary>
        /// constructor with explicit dependency injection
        /// </summary>
        public OrderTemplateService(
            IRestRepository restRepository,
            IRepository<OrderTemplate, int> orderTemplateRepository,
            IRepository<OrderTemplateRow, string> orderTemplateRowRepository,
            ISettingsService settingsService)
        {
            this.restRepository = restRepository;
            this.orderTemplateRepository = orderTemplateRepository;
            this.orderTemplateRowRepository = orderTemplateRowRepository;
            this.settingsService = settingsService;

            // The proxy takes the server address as it is at this moment. A later settings change
            // reaches it only through UpdateServerAddress.
            this.orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
        }

        /// <summary>
        /// get the most recently updated order template in the local repository
        /// </summary>
        public OrderTemplate LastUpdated()
        {
            // Sorting by UpdatedOnUtc newest first gives the most recently changed local template,
            // or null when the repository is empty.
            return this.orderTemplateRepository.All().OrderByDescending(e => e.UpdatedOnUtc).FirstOrDefault();
        }

        /// <summary>
        /// fetch order templates from local Sqlite repository
        /// foreign key is populated for rows list
        /// </summary>
        public IList<OrderTemplate> GetAllWithRows()
        {
            // Sorted by CreatedOnUtc descending, so the most recently created template heads the
            // list.
            var templates = this.orderTemplateRepository.All().OrderByDescending(a => a.CreatedOnUtc).ToList();

            foreach (var template in templates)
            {
                // Each template runs a fresh All() over the row repository, filtered by
                // OrderTemplateId, so 10 templates mean 10 row scans. A template with no rows gets
                // an empty list, never null.
                template.Rows = this.orderTemplateRowRepository.All().Where(r => r.OrderTemplateId == template.Id).ToList();
            }

            return templates;
        }

        /// <summary>
        /// fetch order templates from remote server starting from given time
        /// </summary>
        /// <param name="lastUpdated">time of latest known order template</param>
        /// <returns>service result with order templates</returns>
        public async Task<ServiceResult<List<OrderTemplate>>> GetFromServerAsync(DateTime lastUpdated)
        {
            // This runs before the try, so each fetch goes to the address currently in settings,
            // but an exception here is not caught by this method.
            this.orderCentralApiProxy.UpdateServerAddress(this.settingsService.ServerAddress);

            try
            {
                var response = await this.orderCentralApiProxy.GetOrderTemplates(new GetOrderTemplatesRequest
                {
                    StoreId = this.settingsService.StoreId,
                    SharedKey = this.settingsService.SharedKey,
                    LastUpdated = lastUpdated
                });

                if (response.HasError)
                {
                    return new ServiceResult<List<OrderTemplate>>(response.ErrorMessage);
                }

                // A response with no templates is reported as a failure with this message, not as
                // an empty successful list.
                if (response.Result == null || response.Result.Templates.IsNullOrEmpty())
                {
                    return new ServiceResult<List<OrderTemplate>>("GetOrderTemplates response result or templates list was null");
                }

                var templates = new List<OrderTemplate>();

                // Templates are only mapped here; nothing is written to the local database, which
                // is Upsert's job.
                foreach (var templateDtoItem in response.Result.Templates)
                {
                    // Each row is given the template's server Id as its OrderTemplateId, so Upsert
                    // can insert the rows without linking them again.
                    templates.Add(new OrderTemplate
                    {
                        Id = templateDtoItem.Id,
                        Name = templateDtoItem.Name,
                        CreatedOnUtc = templateDtoItem.CreatedOnUtc,
                        UpdatedOnUtc = templateDtoItem.UpdatedOnUtc,
                        Rows = this.MapDtoToTemplateRows(templateDtoItem.Items, templateDtoItem.Id)
                    });
                }

                return new ServiceResult<List<OrderTemplate>>(templates);
            }
            catch(Exception ex)
            {
                this.logger.LogError("Error occured when fetching order templates", ex);
                return new ServiceResult<List<OrderTemplate>>(ex.Message);
            }
        }

        /// <summary>
        /// insert or update given order template in local Sqlite database 
        /// </summary>
        public RepositoryResult<OrderTemplate> Upsert(OrderTemplate template)
        {
            try
            {
                // The repository decides between insert and update, and its Action tells which;
                // how rows are handled follows from that.
                var upsertResult = this.orderTemplateRepository.Upsert(template);

                switch (upsertResult.Action)
                {
                    case UpsertAction.Insert:
                        // Rows are inserted as given, so they must already carry the template's Id
                        // in OrderTemplateId; rows built by MapDtoToTemplateRows do.
                        this.orderTemplateRowRepository.InsertAll(template.Rows);
                        break;
                    case UpsertAction.Update:
                        // On update, the template's stored rows are found by Id and deleted one by
                        // one before the new set is inserted. A row dropped on the server
                        // therefore disappears locally instead of staying beside the new rows.
                        var existingRows = this.orderTemplateRowRepository.All().Where(r => r.OrderTemplateId == template.Id).ToList();
                        foreach (var row in existingRows)
                        {
                            this.orderTemplateRowRepository.Delete(row);
                        }
                        this.orderTemplateRowRepository.InsertAll(template.Rows);
                        break;
                    // Any other action leaves the row table untouched.
                    default:
                        break;
                }

                return upsertResult;
            }
            catch (Exception ex)
            {
                logger.LogError("Error occured during upsert", ex);
                // Failures are logged and returned as a failed RepositoryResult, so callers must
                // check the result instead of catching an exception.
                return new RepositoryResult<OrderTemplate>(ex.Message);
            }
        }

        /// <summary>
        /// create an order template from given order confirmation
        /// </summary>
        public async Task<ServiceResult<OrderTemplate>> CreateAsync(OrderConfirmation confirmation)
        {
            // This runs outside the try, so a null confirmation throws to the caller instead of
            // returning a failed result.
            this.logger.LogInformation($"Creating order template with name '{confirmation.TemplateName}'");
            // As in the fetch, the request goes to the address currently in settings.
            this.orderCentralApiProxy.UpdateServerAddress(this.settingsService.ServerAddress);

            try
            {
                // The new template has no Id assigned yet and its rows have no OrderTemplateId;
                // both are filled in from the server's reply below.
                var orderTemplate = this.MapOrderConfirmationToOrderTemplate(confirmation);

                var dto = MapOrderTemplateToDto(orderTemplate);

                var response = await this.orderCentralApiProxy.CreateOrderTemplates(new CrudOrderTemplatesRequest
                {
                    StoreId = this.settingsService.StoreId,
                    SharedKey = this.settingsService.SharedKey,
                    Templates = new List<OrderTemplateDto> { dto }
                });

                if (response.HasError)
                {
                    this.logger.LogError($"CreateOrderTemplates returned with error: {response.ErrorMessage}");
                    return new ServiceResult<OrderTemplate>(response.ErrorMessage);
                }

                // Only one template was sent, so a reply with no templates means nothing usable
                // was created. The message is stored on the response and returned.
                if (response.Result.Templates.IsNullOrEmpty())
                {
                    response.ErrorMessage = $"CreateOrderTemplate did not return created template";
                    this.logger.LogInformation(response.ErrorMessage);
                    return new ServiceResult<OrderTemplate>(response.ErrorMessage);
                }

                // The first returned template is taken as the created one, and its server-assigned
                // Id becomes the local key.
                var templateDto = response.Result.Templates.First();

                orderTemplate.Id = templateDto.Id;

                // Rows are linked to the new Id before they are stored, so GetAllWithRows can find
                // them by OrderTemplateId.
                foreach (var row in orderTemplate.Rows)
                {
                    row.OrderTemplateId = templateDto.Id;
                }

                // The header is inserted before its rows, and only after the server has accepted
                // the template.
                this.orderTemplateRepository.Insert(orderTemplate);
                this.orderTemplateRowRepository.InsertAll(orderTemplate.Rows);

                return new ServiceResult<OrderTemplate>(orderTemplate);
            }
            catch (Exception ex)
            {
                this.logger.LogError("Error occured during order template creation", ex);
                return new ServiceResult<OrderTemplate>(ex.Message);
            }
        }

        /// <summary>
        /// submit an update to order templates service
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateAsync(OrderTemplate template)
        {
            this.logger.LogInformation($"Updating order template '{template.Name}' ({template.Id})");
            // As in the fetch, the request goes to the address currently in settings.
            this.orderCentralApiProxy.UpdateServerAddress(this.settingsService.ServerAddress);

            try
            {
                // The whole template, with its current rows and UpdatedOnUtc, is sent in a
                // one-item list.
                var result = await this.orderCentralApiProxy.UpdateOrderTemplates(new CrudOrderTemplatesRequest
                {
                    StoreId = this.settingsService.StoreId,
                    SharedKey = this.settingsService.SharedKey,
                    Templates = new List<OrderTemplateDto> { this.MapOrderTemplateToDto(template) }
                });

                if (result.HasError)
                {
                    this.logger.LogError($"UpdateOrderTemplates returned with error: {result.ErrorMessage}");
                    return new ServiceResult<bool>(result.ErrorMessage);
                }

                // The local copy is refreshed only after the server accepts the change. Upsert
                // then replaces the stored rows with template.Rows; its failure is returned.
                var upsertResult = this.Upsert(template);
                if (upsertResult.HasError)
                {
                    return new ServiceResult<bool>(upsertResult.ErrorMessage);
                }

                return new ServiceResult<bool>(true);
            }
            catch (Exception ex)
            {
                this.logger.LogError("Error occured during order template update", ex);
                return new ServiceResult<bool>(ex.Message);
            }
        }

        /// <summary>
        /// sends a delete submit to order templates service
        /// </summary>
        /// <param name="template">template object to be deleted</param>
        public async Task<ServiceResult<bool>> DeleteAsync(OrderTemplate template)
        {
            this.logger.LogInformation($"Deleting order template '{template.Name}' ({template.Id})");
            // As in the fetch, the request goes to the address currently in settings.
            this.orderCentralApiProxy.UpdateServerAddress(this.settingsService.ServerAddress);

            try
            {
                // The server is told first; if it reports an error, nothing local is removed.
                var response = await this.orderCentralApiProxy.DeleteOrderTemplates(new CrudOrderTemplatesRequest
                {
                    StoreId = this.settingsService.StoreId,
                    SharedKey = this.settingsService.SharedKey,
                    Templates = new List<OrderTemplateDto> { this.MapOrderTemplateToDto(template) }
                });

                if (response.HasError)
                {
                    this.logger.LogError($"DeleteOrderTemplates returned with error: {response.ErrorMessage}");
                    return new ServiceResult<bool>(response.ErrorMessage);
                }

                // Only the rows listed in template.Rows are deleted, so the template should have
                // its rows loaded, as GetAllWithRows does, before it is passed here.
                this.orderTemplateRepository.Delete(template);

                foreach (var row in template.Rows)
                {
                    this.orderTemplateRowRepository.Delete(row);
                }

                return new ServiceResult<bool>(true);
            }
            catch (Exception ex)
            {
                this.logger.LogError("Error occured during order template deletion", ex);
                return new ServiceResult<bool>(ex.Message);
            }
        }

        /// <summary>
        /// map template dto items to template rows
        /// </summary>
        private IList<OrderTemplateRow> MapDtoToTemplateRows(IList<OrderTemplateRowDto> templateDtoItems, int orderTemplateId)
        {
            var rows = new List<OrderTemplateRow>();

            // templateDtoItems must not be null. Each item becomes a row linked to
            // orderTemplateId, with ItemId and Quantity copied unchanged.
            foreach (var item in templateDtoItems)
            {
                var templateRow = new OrderTemplateRow
                {
                    OrderTemplateId = orderTemplateId,
                    ItemId = item.ItemId,
                    Quantity = item.Quantity
                };

                rows.Add(templateRow);
            }

            return rows;
        }

        /// <summary>
        /// map order driven template object to dto version
        /// </summary>
        private OrderTemplateDto MapOrderTemplateToDto(OrderTemplate template)
        {
            // CreatedOnUtc is not sent, and StoreId comes from settings rather than from the
            // template. Null Rows give null Items, while empty Rows give an empty list.
            var dto = new OrderTemplateDto
            {
                Name = template.Name,
                Id = template.Id,
                UpdatedOnUtc = template.UpdatedOnUtc,
                StoreId = this.settingsService.StoreId,
                Items = template.Rows?.Select(item => new OrderTemplateRowDto { ItemId = item.ItemId, Quantity = (int)item.Quantity }).ToList()
            };

            return dto;
        }

        /// <summary>
        /// map order confirmation to a new order template
        /// </summary>
        private OrderTemplate MapOrderConfirmationToOrderTemplate(OrderConfirmation confirmation)
        {
            // Only Name and Rows are set, so CreatedOnUtc and UpdatedOnUtc stay at their defaults.
            // A confirmation with null Rows gives a template with null Rows.
            var orderTemplate = new OrderTemplate
            {
                Name = confirmation.TemplateName,
                Rows = confirmation.Rows?.Select(i => new OrderTemplateRow { ItemId = i.ItemId, Quantity = i.Quantity }).ToList()
            };

            return orderTemplate;
        }

        /// <summary>
        /// maps confirmation rows to template rows
        /// </summary>
        private IList<OrderTemplateRow> MapConfirmationToTemplateDtoRows(IList<OrderRowConfirmation> confirmationRows)
        {
            // Rows built here carry only ItemId and Quantity, with no OrderTemplateId.
            var rows = new List<OrderTemplateRow>();

            foreach (var row in confirmationRows)
            {
                var templateRow = new OrderTemplateRow
                {
                    ItemId = row.ItemId,
                    Quantity = row.Quantity
                };

                rows.Add(templateRow);
            }

            return rows;
        }

        /// <summary>
        /// Clears the template and template row repositories.
        /// </summary>
        public void ClearAllLocalData()
        {
            this.orderTemplateRepository.DeleteAll();
            this.orderTemplateRowRepository.DeleteAll();
        }
    }
}
