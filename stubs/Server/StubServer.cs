/*
 * Stand-in for the central ordering server (its WCF REST end points) and its messages API, which
 * cannot be had here. Its data is read from one JSON file (data.json, or another given path);
 * what the app sends (orders, inventories, labels, templates) and the last id handed out are kept
 * in state.json in the log folder, read at the start and written after each change, so a restarted
 * server goes on where it stopped; client logs are written to files in the same folder.
 * Start: dotnet run --project stubs/Server -- [port] [data file]; or ORDERCENTRAL_STUB_PORT and
 * ORDERCENTRAL_STUB_DATA. Logs go to ORDERCENTRAL_STUB_LOGS, else a folder in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;

namespace OrderCentral.StubServer
{
    public class Customer
    {
        public string CustomerId { get; set; }
        public string SharedKey { get; set; }
        public string CustomerName { get; set; }
        public string StoreId { get; set; }
    }

    public class StubData
    {
        public List<Customer> Customers { get; set; } = new List<Customer>();
        public List<ItemDto> Items { get; set; } = new List<ItemDto>();
        public Dictionary<string, List<string>> StoreItems { get; set; } = new Dictionary<string, List<string>>();
        public List<ItemImageDto> Images { get; set; } = new List<ItemImageDto>();
        public List<ModuleDto> Modules { get; set; } = new List<ModuleDto>();
        /// <summary>A value "{self}" stands for this server's own address.</summary>
        public Dictionary<string, string> ClientSettings { get; set; } = new Dictionary<string, string>();
        public List<MessageDto> Messages { get; set; } = new List<MessageDto>();
    }

    /// <summary>What the server was sent and the last id it handed out, kept in state.json.</summary>
    public class SavedState
    {
        public List<RegisterOrderResponse> Orders { get; set; } = new List<RegisterOrderResponse>();
        public List<RegisterInventoryResponse> Inventories { get; set; } = new List<RegisterInventoryResponse>();
        public List<RegisterLabelResponse> Labels { get; set; } = new List<RegisterLabelResponse>();
        public List<OrderTemplateDto> Templates { get; set; } = new List<OrderTemplateDto>();
        public int LastId { get; set; }
    }

    public class StubServer
    {
        private const string Rest = "/ordercentral/Services/OrdercentralService.svc/rest/";
        private readonly StubData data;
        private readonly string logFolder;
        private readonly string statePath;
        private readonly SavedState state;
        private readonly HashSet<string> tokens = new HashSet<string>();

        public StubServer(string dataPath, string logFolder)
        {
            data = JsonConvert.DeserializeObject<StubData>(File.ReadAllText(dataPath));
            this.logFolder = logFolder;
            statePath = Path.Combine(logFolder, "state.json");
            state = File.Exists(statePath) ? JsonConvert.DeserializeObject<SavedState>(File.ReadAllText(statePath)) : new SavedState();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ORDERCENTRAL_STUB_PORT") ?? "5080";
            var dataPath = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("ORDERCENTRAL_STUB_DATA") ??
                Path.Combine(AppContext.BaseDirectory, "data.json");
            var logs = Environment.GetEnvironmentVariable("ORDERCENTRAL_STUB_LOGS") ?? Path.Combine(Path.GetTempPath(), "ordercentral-stub-logs");
            new StubServer(dataPath, logs).Build("http://127.0.0.1:" + port).Run();
        }

        public WebApplication Build(string url)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            Post<LoginRequest>(app, "login", Login);
            Post<GetItemsCountRequest>(app, "GetItemsCount", r => Store(r, c => new GetItemsCountResponse { Items = Updated(r.LastUpdated).Count() }));
            Post<GetItemsRequest>(app, "GetItems", r => Store(r, c => new GetItemsResponse { Items = Page(Updated(r.LastUpdated), r.FromItemId, r.BatchSize) }));
            Post<GetStoreItemsCountRequest>(app, "GetStoreItemsCount", r => Store(r, c => new GetItemsCountResponse
                { Items = StoreItems(c, r.LastFullSyncUtc).Count(i => string.CompareOrdinal(i.ItemId, r.FromItemId ?? "") > 0) }));
            Post<GetStoreItemsRequest>(app, "GetStoreItems", r => Store(r, c => new GetItemsResponse { Items = Page(StoreItems(c, r.LastFullSyncUtc), r.FromItemId, r.BatchSize) }));
            Post<GetImagesCountRequest>(app, "GetImagesCount", r => Store(r, c => new GetImagesCountResponse { Images = data.Images.Count(i => i.Updated > r.LastUpdated) }));
            Post<GetItemImagesRequest>(app, "GetImages", r => Store(r, c => new GetItemImagesResponse
            {
                Images = data.Images.Where(i => i.Updated > r.LastUpdated || i.Updated == r.LastUpdated && string.CompareOrdinal(i.Id, r.FromItemId ?? "") > 0)
                    .OrderBy(i => i.Updated).ThenBy(i => i.Id, StringComparer.Ordinal).Take(r.BatchSize).ToList()
            }));
            Post<GetModulesRequest>(app, "GetModules", r => Store(r, c => new GetModulesResponse { Modules = data.Modules }));
            Post<GetClientSettingsRequest>(app, "GetClientSettings", (r, http) => Store(r, c => new GetClientSettingsResponse
            {
                AllSettingsAsKeyValuePairs = data.ClientSettings.Select(s => new KeyValuePair<string, string>(s.Key,
                    s.Value == "{self}" ? $"{http.Request.Scheme}://{http.Request.Host}" : s.Value)).ToList()
            }));
            Post<GetOrderHistoryRequest>(app, "GetOrderHistory", r => Store(r, c => new GetOrderHistoryResponse
                { Orders = state.Orders.Where(o => o.ClosedOnUtc >= DateTime.UtcNow.AddDays(-r.ClosedAfterDays)).ToList() }));
            Post<GetInventoryHistoryRequest>(app, "GetInventoryHistory", r => Store(r, c => new GetInventoryHistoryResponse
                { Inventories = state.Inventories.Where(i => i.Registered >= DateTime.UtcNow.AddDays(-r.ClosedAfterDays)).ToList() }));
            Post<GetOrderTemplatesRequest>(app, "GetOrderTemplates", r => Store(r, c => new GetOrderTemplatesResponse
                { Templates = state.Templates.Where(t => t.StoreId == c.StoreId && t.UpdatedOnUtc > r.LastUpdated).ToList() }));
            Post<CrudOrderTemplatesRequest>(app, "CreateOrderTemplates", r => Store(r, c => Saved(SaveTemplates(c, r.Templates, false))));
            Post<CrudOrderTemplatesRequest>(app, "UpdateOrderTemplates", r => Store(r, c => Saved(SaveTemplates(c, r.Templates, false))));
            Post<CrudOrderTemplatesRequest>(app, "DeleteOrderTemplates", r => Store(r, c => Saved(SaveTemplates(c, r.Templates, true))));
            Post<RegisterOrderRequest>(app, "RegisterOrder", r => Store(r, c => Saved(RegisterOrder(r.Order))));
            Post<RegisterInventoryRequest>(app, "RegisterInventory", r => Store(r, c => Saved(RegisterInventory(r.Inventory))));
            Post<RegisterLabelRequest>(app, "RegisterLabel", r => Store(r, c => Saved(RegisterLabel(r.LabelOrder))));
            Post<StoreClientLogRequest>(app, "StoreClientLog", r => Store(r, c => StoreClientLog(r)));
            app.MapGet(Rest + "images/{itemId}", async http =>
            {
                ItemImageDto image;
                lock (data) image = data.Images.FirstOrDefault(i => i.Id == (string)http.Request.RouteValues["itemId"] && !i.Deleted);
                if (image == null)
                {
                    http.Response.StatusCode = StatusCodes.Status404NotFound;
                    return;
                }
                http.Response.ContentType = "image/png";
                await http.Response.Body.WriteAsync(Convert.FromBase64String(image.Base64Data));
            });
            app.MapPost("/api/Messages/authenticate", async http =>
            {
                var request = await Read<GetTokenForMessagesApiRequest>(http);
                if (!data.Customers.Any(c => c.StoreId == request.Username && c.SharedKey == request.Password))
                {
                    http.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                await Write(http, token);
            });
            app.MapGet("/api/Messages/GetForEtaPlusDaysInFuture", async http =>
            {
                var auth = http.Request.Headers.Authorization.ToString();
                bool valid;
                lock (tokens) valid = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                if (!valid)
                {
                    http.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                var storeId = http.Request.Query["StoreId"].ToString();
                var days = int.TryParse(http.Request.Query["days"], out var d) ? d : 7;
                var now = DateTimeOffset.UtcNow;
                await Write(http, data.Messages.Where(m => m.StoreId == storeId && m.AvailableFromUTC <= now.AddDays(days) && m.AvailableToUTC >= now).ToList());
            });
            return app;
        }

        /// <summary>Forgets every issued messages token, as an expiry on the real server would.</summary>
        public void ExpireTokens()
        {
            lock (tokens) tokens.Clear();
        }

        private void Post<T>(WebApplication app, string name, Func<T, object> handle) => Post<T>(app, name, (r, http) => handle(r));

        private void Post<T>(WebApplication app, string name, Func<T, HttpContext, object> handle)
        {
            app.MapPost(Rest + name, async http =>
            {
                var request = await Read<T>(http);
                object response;
                lock (data) response = handle(request, http);
                await Write(http, response);
            });
        }

        private static async Task<T> Read<T>(HttpContext http)
        {
            using (var reader = new StreamReader(http.Request.Body))
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        private static Task Write(HttpContext http, object body)
        {
            http.Response.ContentType = "application/json";
            return http.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }

        /// <summary>Writes the state after a change and hands on the response.</summary>
        private object Saved(object response)
        {
            Directory.CreateDirectory(logFolder);
            File.WriteAllText(statePath, JsonConvert.SerializeObject(state));
            return response;
        }

        private static T Refuse<T>(string message) where T : Response, new() =>
            new T { ResponseStatus = ResponseStatus.Error, StatusMessage = message };

        private object Login(LoginRequest request)
        {
            var customer = data.Customers.FirstOrDefault(c => c.CustomerId == request.CustomerId && c.SharedKey == request.SharedKey);
            if (customer == null) return Refuse<LoginResponse>("Unknown customer or wrong shared key");
            return new LoginResponse { CustomerName = customer.CustomerName, StoreId = customer.StoreId };
        }

        /// <summary>Answers only a request whose store and shared key match a customer.</summary>
        private object Store(StoreRequest request, Func<Customer, object> handle)
        {
            var customer = data.Customers.FirstOrDefault(c => c.StoreId == request.StoreId && c.SharedKey == request.SharedKey);
            return customer == null ? Refuse<LoginResponse>("Unknown store or wrong shared key") : handle(customer);
        }

        private IEnumerable<ItemDto> Updated(DateTime lastUpdated) => data.Items.Where(i => i.UpdatedOnUtc > lastUpdated);

        private IEnumerable<ItemDto> StoreItems(Customer customer, DateTime lastFullSync) =>
            Updated(lastFullSync).Where(i => data.StoreItems.TryGetValue(customer.StoreId, out var ids) && ids.Contains(i.ItemId));

        private static List<ItemDto> Page(IEnumerable<ItemDto> items, string fromItemId, int batchSize) =>
            items.Where(i => string.CompareOrdinal(i.ItemId, fromItemId ?? "") > 0)
                .OrderBy(i => i.ItemId, StringComparer.Ordinal).Take(batchSize).ToList();

        private ItemDto FindItem(string itemId) => data.Items.FirstOrDefault(i => i.ItemId == itemId || i.Gtin == itemId);

        private ResponseLine Line(string itemId, double quantity, int rowNo, DateTime delivery)
        {
            var item = FindItem(itemId);
            return new ResponseLine
            {
                ItemId = itemId, Quantity = quantity, RowNo = rowNo, DeliveryDate = delivery,
                Status = item == null ? "E" : "S",
                StatusDescription = item == null ? $"Unknown item '{itemId}'" : item.Description
            };
        }

        private object RegisterOrder(OrderDto order)
        {
            var lines = order.Lines.Select((l, n) => Line(l.ItemId, l.Quantity, n + 1, order.Delivery)).ToList();
            var errors = lines.Count(l => l.Status == "E");
            var response = new RegisterOrderResponse
            {
                OrderId = (++state.LastId).ToString(), Lines = lines, Delivery = order.Delivery, TemplateName = order.TemplateName,
                ClosedOnUtc = DateTime.UtcNow, Status = errors == 0 ? "S" : "W",
                ResponseSummary = $"{lines.Count - errors} of {lines.Count} rows accepted"
            };
            state.Orders.Add(response);
            return response;
        }

        private object RegisterInventory(InventoryDto inventory)
        {
            var lines = inventory.Lines.Select((l, n) => Line(l.ItemId, l.Quantity, n + 1, DateTime.UtcNow.Date)).ToList();
            foreach (var line in lines.Where(l => l.Status == "S"))
            {
                var sent = inventory.Lines[line.RowNo - 1];
                line.UsePrice = sent.UsePrice;
                line.Price = sent.Price;
            }
            var response = new RegisterInventoryResponse
            {
                OrderId = (++state.LastId).ToString(), Name = inventory.Name, Registered = DateTime.UtcNow, Lines = lines,
                ResponseSummary = $"{lines.Count(l => l.Status == "S")} of {lines.Count} rows accepted"
            };
            state.Inventories.Add(response);
            return response;
        }

        private object RegisterLabel(LabelOrderDto labelOrder)
        {
            var lines = labelOrder.Lines.Select((l, n) => Line(l.ItemId, l.PriceOrFactor, n + 1, DateTime.UtcNow.Date))
                .Select(l => new RegisterLabelResponseLine
                {
                    ItemId = l.ItemId, Quantity = l.Quantity, RowNo = l.RowNo, Status = l.Status,
                    StatusDescription = l.StatusDescription, DeliveryDate = l.DeliveryDate
                }).ToList();
            var response = new RegisterLabelResponse
            {
                OrderId = (++state.LastId).ToString(), Lines = lines,
                ResponseSummary = $"{lines.Count(l => l.Status == "S")} of {lines.Count} labels accepted"
            };
            state.Labels.Add(response);
            return response;
        }

        private object SaveTemplates(Customer customer, List<OrderTemplateDto> sent, bool delete)
        {
            var saved = new List<OrderTemplateDto>();
            foreach (var template in sent)
            {
                var existing = state.Templates.FirstOrDefault(t => t.Id == template.Id && template.Id != 0 && t.StoreId == customer.StoreId);
                if (existing == null && template.Id != 0)
                    return Refuse<CrudOrderTemplatesResponse>($"Unknown template {template.Id}");
                if (existing == null)
                {
                    existing = new OrderTemplateDto { Id = ++state.LastId, StoreId = customer.StoreId, CreatedOnUtc = DateTime.UtcNow };
                    state.Templates.Add(existing);
                }
                existing.Name = template.Name;
                existing.Items = template.Items;
                existing.UpdatedOnUtc = DateTime.UtcNow;
                existing.DeletedOnUtc = delete ? DateTime.UtcNow : (DateTime?)null;
                saved.Add(existing);
            }
            return new CrudOrderTemplatesResponse { Templates = saved };
        }

        private object StoreClientLog(StoreClientLogRequest request)
        {
            Directory.CreateDirectory(logFolder);
            var path = Path.Combine(logFolder, $"{request.StoreId}-{request.SerialNumber}-{DateTime.UtcNow:yyyyMMddHHmmssfff}.log");
            File.WriteAllText(path, request.Data);
            Console.WriteLine($"Client log of {request.SerialNumber} kept in {path}");
            return new StoreClientLogResponse { StatusMessage = path };
        }
    }
}
