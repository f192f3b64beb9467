using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NUnit.Framework;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.ClientSettings;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.Implementations;
using SQLite;

namespace OrderCentral.Tests
{
    /// <summary>The services over a fresh database, logged in to the stub server's store.</summary>
    public class ServiceTests
    {
        private class Database : SqLiteContext
        {
            public Database(string path)
            {
                Connection = new SQLiteConnection(path);
                Initialize();
            }
        }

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
            db = new Database(Path.Combine(StubServerHost.Folder, Guid.NewGuid().ToString("N") + ".db3"));
            settings = new SettingsService(new Device())
            {
                ServerAddress = StubServerHost.Address, StoreId = "S100", SharedKey = "store-key-100",
                LastFullSync = new DateTime(1970, 1, 1), TokenForMessagesApi = ""
            };
            clientSettings = new ClientSettingsService(new RestRepository(), settings, new Repository<ClientSettingRow, int>(db));
            items = new ItemService(new Repository<Item, string>(db), settings, new ExtendedItemRepository(db), clientSettings);
        }

        private UpdateService Update() => new UpdateService(settings, items, new RestRepository(),
            new ItemImageService(new Repository<ItemImage, string>(db), new FileSystem(), settings), new FileSystem(),
            new ModuleService(new Repository<Module, string>(db)), new OrderConfirmationRepository(db),
            new InventoryConfirmationRepository(db), new OrderTemplateService(new RestRepository(),
                new Repository<OrderCentral.Xamarin.Domain.Models.OrderTemplate.OrderTemplate, int>(db),
                new Repository<OrderCentral.Xamarin.Domain.Models.OrderTemplate.OrderTemplateRow, string>(db), settings));

        [Test]
        public async Task UpdateStoresTheStoresItemsAndModules()
        {
            var update = Update();
            var stored = await update.UpdateStoreItems(new Progress<int>(), CancellationToken.None);
            await update.UpdateModules();

            Assert.That(stored.Result, Is.EqualTo(7));
            Assert.That(db.Connection.Table<Item>().Count(), Is.EqualTo(7));
            Assert.That(items.GetByItemId("2001").Single().Id, Is.EqualTo("7311070347305"));
            Assert.That(settings.MessagesEnabled, Is.True);
        }

        [Test]
        public async Task MessagesAndTheDeliveryAreFetchedAgainWithANewTokenWhenTheOldIsRefused()
        {
            settings.TokenForMessagesApi = "expired";
            var deliveries = new DeliveryMessageService(new RestRepository(), new DeliveryMessageRepository(db));
            var messages = new MessageService(new RestRepository(), settings, clientSettings, new Repository<Message, int>(db), deliveries);

            var fetched = await messages.GetMessagesFromServerAsync("store-key-100", "C100", "S100");

            Assert.That(fetched, Is.True);
            Assert.That(settings.TokenForMessagesApi, Is.Not.EqualTo("expired"));
            Assert.That(messages.GetAllMessages().Select(m => m.MessageId), Is.EquivalentTo(new[] { "M1", "M2" }));
            Assert.That(messages.GetNumberOfUnreadMessages(), Is.EqualTo(2));
            Assert.That(deliveries.GetAllDeliveries().Count, Is.EqualTo(1));
        }
    }
}
