/*
 * Drives OrderCentralApiProxy end to end against the stub server that StubServerHost runs,
 * checking what the server answers for login, item and image paging, orders, labels, messages,
 * templates, inventories and client logs. Each call builds a fresh proxy over a new
 * RestRepository, so the tests share no client state, only the server's data, where store S100
 * with key store-key-100 is used throughout. Tests that write to the server find their records
 * again by a name or id of their own rather than by counting everything stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NUnit.Framework;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;

namespace OrderCentral.Tests
{
    public class ApiProxyTests
    {
        /// <summary>
        /// A new proxy for every call, sending its requests to the stub server's base address.
        /// </summary>
        private OrderCentralApiProxy Proxy() => new OrderCentralApiProxy(new RestRepository(), StubServerHost.Address);

        [Test]
        public async Task LoginAnswersTheStoreAndRefusesAWrongKey()
        {
            // Same customer twice: the right key yields the customer's store, and the wrong key
            // comes back as an error result with a message rather than as an exception.
            var ok = await Proxy().Login(new LoginRequest { CustomerId = "C100", SharedKey = "store-key-100" });
            var refused = await Proxy().Login(new LoginRequest { CustomerId = "C100", SharedKey = "wrong" });

            Assert.That(ok.Result.StoreId, Is.EqualTo("S100"));
            Assert.That(refused.HasError, Is.True);
            Assert.That(refused.ErrorMessage, Does.Contain("wrong shared key"));
        }

        [Test]
        public async Task ItemsArePagedFromTheCursorAndMappedByBarcode()
        {
            // FromItemId is a cursor that is excluded from the page: starting after 2002 with
            // BatchSize 5 gives 2003 through 3003, crossing from the 2000s into the 3000s in the
            // server's item order.
            var request = new GetItemsRequest { StoreId = "S100", SharedKey = "store-key-100", BatchSize = 5, FromItemId = "2002" };
            var count = await Proxy().GetItemsCountAsync(new GetItemsCountRequest { StoreId = "S100", SharedKey = "store-key-100" });
            var page = await Proxy().GetItemsAsync(request);

            Assert.That(count.Result, Is.EqualTo(12));
            Assert.That(page.Result.Select(i => i.ItemId), Is.EqualTo(new[] { "2003", "2004", "3001", "3002", "3003" }));
            // Id is a code distinct from ItemId, and the page's first item, 2003, must carry this
            // one.
            Assert.That(page.Result[0].Id, Is.EqualTo("7311070362018"));
        }

        [Test]
        public async Task AnUnknownItemInAnOrderGetsAnErrorLine()
        {
            // Item 9999 is not in the server's data, so its line comes back with status E while
            // the known 1001 gets S, in the order the lines were sent.
            var order = new OrderDto { StoreId = "S100", Lines = new[] { new OrderItemDto { ItemId = "1001", Quantity = 2 }, new OrderItemDto { ItemId = "9999", Quantity = 1 } }.ToList() };
            var result = await Proxy().RegisterOrderAsync(new RegisterOrderRequest { StoreId = "S100", SharedKey = "store-key-100", Order = order });

            Assert.That(result.Result.Lines.Select(l => l.Status), Is.EqualTo(new[] { "S", "E" }));
        }

        [Test]
        public async Task MessagesNeedATokenFromAuthenticate()
        {
            var request = new GetMessagesRequest { StoreId = "S100", CustomerId = "C100" };
            // The messages API takes its own token, fetched with the store id as username and the
            // shared key as password, then passed to GetMessages together with the base address.
            var token = await Proxy().GetTokenForMessagesApi(new GetTokenForMessagesApiRequest { Username = "S100", Password = "store-key-100" }, StubServerHost.Address);
            var messages = await Proxy().GetMessages(request, StubServerHost.Address, token);
            // A token the server never issued is refused with an Unauthorized error result rather
            // than an exception.
            var refused = await Proxy().GetMessages(request, StubServerHost.Address, "stale");
            // A wrong password yields a null token, not an error result.
            var noToken = await Proxy().GetTokenForMessagesApi(new GetTokenForMessagesApiRequest { Username = "S100", Password = "wrong" }, StubServerHost.Address);

            // Only the set of message ids is checked, not their order.
            Assert.That(messages.Result.Select(m => m.MessageId), Is.EquivalentTo(new[] { "M1", "M2", "M3" }));
            Assert.That(refused.ErrorMessage, Does.Contain("Unauthorized"));
            Assert.That(noToken, Is.Null);
        }
            /// <summary>
            /// Store id and shared key of the stub store, used by the remaining tests.
            /// </summary>
            private const string Store = "S100", Key = "store-key-100";

        [Test]
        public async Task TemplatesAreCreatedUpdatedListedAndDeleted()
        {
            var template = new OrderTemplateDto { Name = "Dairy", Items = new List<OrderTemplateRowDto> { new OrderTemplateRowDto { ItemId = "1001", Quantity = 4 } } };
            // One template is sent, so the reply holds exactly that one, carrying the
            // server-assigned Id that the later update and delete are matched on.
            var created = (await Proxy().CreateOrderTemplates(new CrudOrderTemplatesRequest { StoreId = Store, SharedKey = Key, Templates = new List<OrderTemplateDto> { template } })).Result.Templates.Single();
            created.Name = "Dairy weekly";
            await Proxy().UpdateOrderTemplates(new CrudOrderTemplatesRequest { StoreId = Store, SharedKey = Key, Templates = new List<OrderTemplateDto> { created } });
            var listed = (await Proxy().GetOrderTemplates(new GetOrderTemplatesRequest { StoreId = Store, SharedKey = Key })).Result.Templates;
            await Proxy().DeleteOrderTemplates(new CrudOrderTemplatesRequest { StoreId = Store, SharedKey = Key, Templates = new List<OrderTemplateDto> { created } });
            var afterDelete = (await Proxy().GetOrderTemplates(new GetOrderTemplatesRequest { StoreId = Store, SharedKey = Key })).Result.Templates;

            Assert.That(listed.Single(t => t.Id == created.Id).Name, Is.EqualTo("Dairy weekly"));
            // Deleting marks the template rather than removing it: it is still listed, with
            // DeletedOnUtc set.
            Assert.That(afterDelete.Single(t => t.Id == created.Id).DeletedOnUtc, Is.Not.Null);
        }

        [Test]
        public async Task ASentInventoryComesBackInTheHistory()
        {
            var inventory = new InventoryDto { Name = "Shelf 4", Lines = new List<InventoryLineDto> { new InventoryLineDto { ItemId = "2001", Quantity = 7 } } };
            await Proxy().RegisterInventoryAsync(new RegisterInventoryRequest { StoreId = Store, SharedKey = Key, Inventory = inventory });
            // ClosedAfterDays 30 bounds the history by age, and the inventory just sent falls
            // inside it.
            var history = await Proxy().GetInventoryHistory(new GetInventoryHistoryRequest { StoreId = Store, SharedKey = Key, ClosedAfterDays = 30 });

            Assert.That(history.Result.Inventories.Any(i => i.Name == "Shelf 4" && i.Lines.Single().Quantity == 7), Is.True);
        }

        [Test]
        public async Task TheClientLogIsKeptByTheServer()
        {
            var result = await Proxy().SendClientLogAsync(new StoreClientLogRequest { StoreId = Store, SharedKey = Key, SerialNumber = "device-9", Data = "log line" });
            // The server writes each client log to a file under server-logs in its folder, with
            // the serial number in the file name; exactly one such file must exist and hold the
            // sent text.
            var kept = Directory.GetFiles(Path.Combine(StubServerHost.Folder, "server-logs"), "*device-9*");

            Assert.That(result.Result, Is.True);
            Assert.That(File.ReadAllText(kept.Single()), Is.EqualTo("log line"));
        }
            [Test]
        public async Task ImagesArePagedAfterTheLastOneReceived()
        {
            // With BatchSize 1 the first call returns one image. The second call passes that
            // image's Id and UpdatedOnUtc as the cursor, so it must return the next image, giving
            // 1001 and then 2001 out of a count of 2.
            var first = await Proxy().GetItemImagesAsync(new GetItemImagesRequest { StoreId = Store, SharedKey = Key, BatchSize = 1 });
            var next = await Proxy().GetItemImagesAsync(new GetItemImagesRequest { StoreId = Store, SharedKey = Key, BatchSize = 1, FromItemId = first.Result[0].Id, LastUpdated = first.Result[0].UpdatedOnUtc });

            var count = await Proxy().GetItemImagesCountAsync(new GetImagesCountRequest { StoreId = Store, SharedKey = Key });

            Assert.That(count.Result, Is.EqualTo(2));
            Assert.That(first.Result.Concat(next.Result).Select(i => i.Id), Is.EqualTo(new[] { "1001", "2001" }));
        }

        [Test]
        public async Task ASentOrderAndLabelOrderAreAnsweredPerRowAndTheOrderIsInTheHistory()
        {
            var order = new OrderDto { TemplateName = "history check", Lines = new List<OrderItemDto> { new OrderItemDto { ItemId = "3001", Quantity = 3 } } };
            // Item 0000 is unknown to the server, so its label row is answered with E beside S for
            // 1002.
            var labels = new LabelOrderDto { Lines = new List<LabelLineDto> { new LabelLineDto { ItemId = "1002", PriceOrFactor = 1 }, new LabelLineDto { ItemId = "0000", PriceOrFactor = 1 } } };
            await Proxy().RegisterOrderAsync(new RegisterOrderRequest { StoreId = Store, SharedKey = Key, Order = order });
            var label = await Proxy().RegisterLabelAsync(new RegisterLabelRequest { StoreId = Store, SharedKey = Key, LabelOrder = labels });
            var history = await Proxy().GetOrderHistory(new GetOrderHistoryRequest { StoreId = Store, SharedKey = Key, ClosedAfterDays = 7 });

            Assert.That(label.Result.Lines.Select(l => l.Status), Is.EqualTo(new[] { "S", "E" }));
            // The order is found by a TemplateName used only in this test, among the orders closed
            // within 7 days.
            Assert.That(history.Result.Orders.Single(o => o.TemplateName == "history check").Lines.Single().ItemId, Is.EqualTo("3001"));
        }
    }
}
