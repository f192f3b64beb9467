/*
 * Exercises the app's services directly, without the UI, over a SQLite database in a new file for
 * each test and a SettingsService set to the stub server's store S100. SetUp builds the pieces
 * most tests share: settings, client settings and the item service. Each test then wires the other
 * services it needs over the same database, and Update builds the full UpdateService graph. The
 * tests check what the services leave in the database and in the settings after talking to the
 * server, and how local stores behave when the same data is stored twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NUnit.Framework;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.ClientSettings;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.Implementations;
using SQLite;

namespace OrderCentral.Tests
{
    /// <summary>The services over a fresh database, logged in to the stub server's store.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// SqLiteContext over a given file; Connection is set first, so Initialize works on that
        /// file.
        /// </summary>
        private class Database : SqLiteContext
        {
            public Database(string path)
            {
                Connection = new SQLiteConnection(path);
                Initialize();
            }
        }

        /// <summary>
        /// Fixed IDeviceInfo answers, so the services see an Android device with client id
        /// device-1.
        /// </summary>
        private class Device : IDeviceInfo
        {
            public string Os => "Android";
            public string ApplicationId => "tests";
            public string ClientId => "device-1";
            public string Manufacturer => "";
            public string Model => "";
            public string OsVersion => "";
            public string ProgramVersion => "1.0";
        }

        private Database db;
        private SettingsService settings;
        private ItemService items;
        private ClientSettingsService clientSettings;

        [SetUp]
        public void SetUp()
        {
            // A GUID-named file for each test, so no test sees another test's rows.
            db = new Database(Path.Combine(StubServerHost.Folder, Guid.NewGuid().ToString("N") + ".db3"));
            settings = new SettingsService(new Device())
            {
                ServerAddress = StubServerHost.Address, StoreId = "S100", SharedKey = "store-key-100",
                LastFullSync = new DateTime(1970, 1, 1), TokenForMessagesApi = ""
            };
            // The same clientSettings instance is passed to the item service and, in the message
            // test, to MessageService.
            clientSettings = new ClientSettingsService(new RestRepository(), settings, new Repository<ClientSettingRow, int>(db));
            items = new ItemService(new Repository<Item, string>(db), settings, new ExtendedItemRepository(db), clientSettings);
        }

        /// <summary>
        /// A new UpdateService on each call, with every dependency built over this test's database.
        /// </summary>
        private UpdateService Update() => new UpdateService(settings, items, new RestRepository(),
            new ItemImageService(new Repository<ItemImage, string>(db), new FileSystem(), settings), new FileSystem(),
            new ModuleService(new Repository<Module, string>(db)), new OrderConfirmationRepository(db),
            new InventoryConfirmationRepository(db), new OrderTemplateService(new RestRepository(),
                new Repository<OrderTemplate, int>(db), new Repository<OrderTemplateRow, string>(db), settings));

        [Test]
        public async Task UpdateStoresTheStoresItemsAndModules()
        {
            var update = Update();
            var stored = await update.UpdateStoreItems(new Progress<int>(), CancellationToken.None);
            await update.UpdateModules();

            // The update reports 7 stored items, and the Item table must hold exactly that many.
            Assert.That(stored.Result, Is.EqualTo(7));
            Assert.That(db.Connection.Table<Item>().Count(), Is.EqualTo(7));
            // Items are looked up by ItemId, while the stored Id is the item's code.
            Assert.That(items.GetByItemId("2001").Single().Id, Is.EqualTo("7311070347305"));
            // Updating the modules turns on MessagesEnabled in the settings.
            Assert.That(settings.MessagesEnabled, Is.True);
        }

        [Test]
        public async Task ALoginReplyWithoutCustomerNameFailsAndKeepsTheStoredLogin()
        {
            // Copies the server's data with the first customer's name blanked and runs a second
            // stub server on it at port 0, so the shared server's data stays unchanged.
            var data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data["Customers"][0]["CustomerName"] = "";
            var dataPath = Path.Combine(StubServerHost.Folder, "nameless.json");
            File.WriteAllText(dataPath, data.ToString());
            var server = new StubServer.StubServer(dataPath, Path.Combine(StubServerHost.Folder, "nameless-logs")).Build("http://127.0.0.1:0");
            await server.StartAsync();
            // Urls.First() gives the address that was actually bound.
            settings.ServerAddress = server.Urls.First();
            // A stored name that the failing login must leave in place.
            settings.CustomerName = "Corner Store";

            var login = await new LoginService(settings, new RestRepository(), items, null, null, null, null, null).Login("C100", "store-key-100");
            // Stopped before the asserts, so a failing assert does not leave the server running.
            await server.StopAsync();

            // A reply with an empty CustomerName makes Login answer false.
            Assert.That(login.Result, Is.False);
            Assert.That(settings.CustomerName, Is.EqualTo("Corner Store"));
        }

        [Test]
        public void AnOrderFromATemplateTakesNewRowsAndLeavesOtherOrdersTheirs()
        {
            var orders = new OrderService(new RestRepository(), new Repository<Order, int>(db), new Repository<OrderRow, int>(db), settings, items, new OrderConfirmationRepository(db));
            // An ordinary order with one row, which the order made from the template must neither
            // take nor change.
            var other = orders.CreateOrder(DateTime.Today).Result;
            orders.AddOrderRowToOrder(other, new OrderRow { ItemId = "1001", Quantity = 2 }, true);
            var template = new OrderTemplate { Name = "Weekly", Rows = new List<OrderTemplateRow> { new OrderTemplateRow { ItemId = "2001", Quantity = 3 } } };

            var fromTemplate = orders.CreateOrderFromTemplate(DateTime.Today, template).Result;

            Assert.That(db.Connection.Table<OrderRow>().Where(r => r.OrderId == other.Id).Count(), Is.EqualTo(1));
            Assert.That(db.Connection.Table<OrderRow>().Where(r => r.OrderId == fromTemplate.Id).Count(), Is.EqualTo(1));
        }

        [Test]
        public void TemplatesStoredAgainAfterClearingHaveOnlyTheirNewRows()
        {
            var templates = new OrderTemplateService(new RestRepository(), new Repository<OrderTemplate, int>(db), new Repository<OrderTemplateRow, string>(db), settings);
            // Both templates have Id 5, so the second Upsert targets the same template.
            OrderTemplate Weekly(string itemId) => new OrderTemplate { Id = 5, Name = "Weekly", Rows = new List<OrderTemplateRow> { new OrderTemplateRow { OrderTemplateId = 5, ItemId = itemId, Quantity = 1 } } };
            templates.Upsert(Weekly("1001"));

            // Clearing between the two stores must remove the old rows too, so only 2001 remains.
            templates.ClearAllLocalData();
            templates.Upsert(Weekly("2001"));

            Assert.That(templates.GetAllWithRows().Single().Rows.Select(r => r.ItemId), Is.EqualTo(new[] { "2001" }));
        }

        [Test]
        public void AnInventoryConfirmationStoredAgainKeepsOneSetOfRows()
        {
            var confirmations = new InventoryConfirmationRepository(db);
            // Both calls store a confirmation for InventoryId 7 with one row; the second must
            // replace the rows rather than add to them.
            InventoryConfirmation Confirmation() => new InventoryConfirmation { InventoryId = 7, Confirmations = new List<InventoryRowConfirmation> { new InventoryRowConfirmation { OrderId = "7", ItemId = "2001", Quantity = 4 } } };

            confirmations.InsertWithRows(Confirmation());
            confirmations.InsertWithRows(Confirmation());

            Assert.That(confirmations.AllWithRows().Single().Confirmations.Count, Is.EqualTo(1));
        }

        [Test]
        public async Task ADeletedImageLeavesNoStoredImage()
        {
            settings.PersonalFolder = Path.Combine(StubServerHost.Folder, "personal");
            var images = new ItemImageService(new Repository<ItemImage, string>(db), new FileSystem(), settings);
            // Saving the image first puts one ItemImage row in the table.
            await images.Save(new List<ItemImage> { new ItemImage { Id = "1001", Name = "milk.png", Data = Convert.ToBase64String(new byte[] { 1, 2, 3 }) } });

            // The same Id sent again with Deleted set must remove that row.
            await images.Save(new List<ItemImage> { new ItemImage { Id = "1001", Name = "milk.png", Deleted = true } });

            Assert.That(db.Connection.Table<ItemImage>().Count(), Is.EqualTo(0));
        }

        [Test]
        public async Task MessagesAndTheDeliveryAreFetchedAgainWithANewTokenWhenTheOldIsRefused()
        {
            // A token the server refuses, which forces a new token to be fetched.
            settings.TokenForMessagesApi = "expired";
            var deliveries = new DeliveryMessageService(new RestRepository(), new DeliveryMessageRepository(db));
            var messages = new MessageService(new RestRepository(), settings, clientSettings, new Repository<Message, int>(db), deliveries);
            // A sync that throws, here on a server address without its scheme, does not keep the
            // next one from running.
            settings.ServerAddress = "orders.example";
            // CatchAsync accepts an exception of any type.
            Assert.CatchAsync(() => messages.GetMessagesFromServerAsync("store-key-100", "C100", "S100"));
            settings.ServerAddress = StubServerHost.Address;

            // With the address restored, the fetch must get past the refused token and store a new
            // one.
            var fetched = await messages.GetMessagesFromServerAsync("store-key-100", "C100", "S100");

            Assert.That(fetched, Is.True);
            Assert.That(settings.TokenForMessagesApi, Is.Not.EqualTo("expired"));
            // Two messages for this store and customer, both unread, and one delivery are stored.
            Assert.That(messages.GetAllMessages().Select(m => m.MessageId), Is.EquivalentTo(new[] { "M1", "M2" }));
            Assert.That(messages.GetNumberOfUnreadMessages(), Is.EqualTo(2));
            Assert.That(deliveries.GetAllDeliveries().Count, Is.EqualTo(1));
        }
    }
}
