/*
 * Runs the desktop build of the app as a child process and drives it through standard input with
 * text commands such as tap, type, menu, answer and scan, reading each page it shows from standard
 * output. A single app process serves the whole fixture: it is started once with its own HOME
 * under the stub server's folder and stopped at the end. The tests are ordered because each one
 * continues from the page and data the previous one left. Output lines are queued by an event
 * handler and consumed by Page up to the next menu line, so each command has to show exactly one
 * page or the reads fall out of step.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using NUnit.Framework;

namespace OrderCentral.Tests
{
    /// <summary>
    /// The jobs as a user runs them: the desktop start of the app, typed commands, against the
    /// in-process stub server; one app run with a fresh personal folder, the tests in order.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class DesktopJobTests
    {
        private Process app;
        /// <summary>
        /// Output lines in arrival order, filled on the process's output thread and drained by
        /// Page.
        /// </summary>
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>
        /// Standard error text, appended under a lock because the error handler runs on another
        /// thread; readers take the same lock.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();
        /// <summary>
        /// Five days ahead in UTC, in the format the date picker is typed with; static, so every
        /// test compares against the same day.
        /// </summary>
        private static readonly string PickedDay = DateTime.UtcNow.AddDays(5).ToString("yyyy-MM-dd");

        [OneTimeSetUp]
        public void Start()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "OrderCentral.Xamarin.Desktop.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            // HOME sets the app's personal folder to a directory under the stub server's folder,
            // so settings and data are kept apart from the real user's.
            start.Environment["HOME"] = Path.Combine(StubServerHost.Folder, "home");
            // Keeps any value of ORDERCENTRAL_SETTINGS_FILE in the test runner's environment from
            // reaching the app.
            start.Environment.Remove("ORDERCENTRAL_SETTINGS_FILE");
            // A device west of UTC, where a picked date taken as UTC time would fall on the day before.
            start.Environment["TZ"] = "America/Sao_Paulo";
            app = Process.Start(start);
            // A null Data marks the end of the stream and is not queued.
            app.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            app.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            // Reading starts only after both handlers are attached, so no early line is lost.
            app.BeginOutputReadLine();
            app.BeginErrorReadLine();
            // Consumes the page shown at launch, so the first test's commands meet their own
            // pages.
            Page();
        }

        [OneTimeTearDown]
        public void Stop()
        {
            // quit asks the app to close; if it has not exited within 20 seconds it is killed, so
            // a hung app does not hold up the run.
            app.StandardInput.WriteLine("quit");
            if (!app.WaitForExit(20000))
                app.Kill();
        }

        /// <summary>The next shown page, up to its menu line.</summary>
        private string Page()
        {
            var text = new StringBuilder();
            string line;
            do
            {
                // Each line is awaited for up to 60 seconds, and a timeout fails the test, quoting
                // the text read so far.
                Assert.That(lines.TryTake(out line, TimeSpan.FromSeconds(60)), Is.True, "no page shown after: " + text);
                text.AppendLine(line);
            } while (!line.StartsWith("  menu:"));
            return text.ToString();
        }

        /// <summary>
        /// Sends each command and reads the page it causes; only the last page is returned, and the
        /// earlier ones are read just to keep the reads in step.
        /// </summary>
        private string Run(params string[] commands)
        {
            var shown = "";
            foreach (var command in commands)
            {
                app.StandardInput.WriteLine(command);
                shown = Page();
            }
            return shown;
        }

        [Test, Order(1)]
        public void LogInRunsTheUpdateAndOpensTheMenu()
        {
            // Toggling Advanced is followed by a prompt answered with 1155. Then the server
            // address and customer are typed, at first with a wrong key.
            Run("toggle Advanced", "answer 1155", "type Server " + StubServerHost.Address, "type Customer C100", "type Password wrong-key");
            // The wrong key shows Login failed, which answer OK closes before the right key is
            // typed.
            Assert.That(Run("tap Log"), Does.Contain("Login failed"));
            Run("answer OK", "type Password store-key-100");

            var shown = Run("tap Log");

            Assert.That(shown, Does.Contain("Number of items: 12"));
            Assert.That(shown, Does.Contain("menu: 1 Orders | 2 Inventory | 3 Labels | 4 Deliveries").And.Contain("| 6 Settings | 7 Update"));
            // Once the deliveries have loaded the client settings, which name a notification hub, a
            // new login registers for notifications before its update.
            Run("answer OK", "menu 4", "menu 6", "tap Log");
            Assert.That(Run("answer Yes"), Does.Contain("Number of items: 12"));
            // The registration shows only in standard error, which is read under the lock that the
            // error handler uses.
            lock (log)
                Assert.That(log.ToString(), Does.Contain("Registered for notifications of hub 'orders-push-nh' under tag 'C100'"));
        }

        [Test, Order(2)]
        public void AnOrderOfAScannedAndASearchedItemIsSentAndListedAsSent()
        {
            // A picked delivery date is kept as the picked day, also west of UTC.
            Assert.That(Run("answer OK", "menu 1", "tap Create", "type DeliveryDatePicker " + PickedDay, "tap Scan", "scan 7310865004703", "tap IncreaseQuantityCommand"),
                Does.Contain("image: " + StubServerHost.Address + "/ordercentral/Services/OrdercentralService.svc/rest/images/1001 (70 bytes)"));
            // One scan and one increase give quantity 2 in the saved row.
            Assert.That(Run("tap Save"), Does.Contain("1. Milk 3% 1 l | 7310865004703 | 2"));
            // A second item is added through the search, picking the first hit for Yog.
            Run("back", "tap SearchItem", "type SearchView Yog", "select 1", "tap Save");

            var confirmation = Run("tap SendItem", "answer Yes");

            Assert.That(confirmation, Does.Contain("Sending succeeded").And.Contain("Delivery date: " + PickedDay).And.Contain("Milk 3% 1 l | 7310865004703 | 2").And.Contain("Yoghurt natural 1 l | 7310865005168 | 1"));
            // The sent list shows the order with its 2 rows.
            Assert.That(Run("tap OK", "tap Sent"), Does.Contain("1. ").And.Contain("| Rows | 2"));
        }

        [Test, Order(3)]
        public void ATemplateIsMadeFromASentOrderEditedUsedAndDeleted()
        {
            // Starring the selected sent order and naming it Weekly makes a template from it.
            Run("select 1", "tap FavoriteClicked", "answer Weekly", "answer OK", "tap OK");
            // Deleted with the star, the template no longer names the sent order, which can then
            // make it again.
            Assert.That(Run("select 1", "tap FavoriteClicked", "answer Yes", "answer OK", "tap OK"), Does.Not.Contain("Weekly"));
            Run("select 1", "tap FavoriteClicked", "answer Weekly", "answer OK", "tap OK");
            Assert.That(Run("tap Favourites"), Does.Contain("1. Weekly | Rows | 2"));
            // Deleting row 1 of the template removes Yoghurt, leaving Milk with quantity 2.
            Assert.That(Run("select 1", "delete 1", "answer Yes"), Does.Contain("1. Milk 3% 1 l | 2").And.Not.Contain("Yoghurt"));
            // An order created from the edited template starts with its remaining row.
            Assert.That(Run("tap Create"), Does.Contain("1. Milk 3% 1 l | 7310865004703 | 2"));

            // Going back twice returns to the template list, where deleting the template removes
            // Weekly.
            Assert.That(Run("back", "back", "delete 1", "answer Yes"), Does.Not.Contain("Weekly"));
        }

        [Test, Order(4)]
        public void AnInventoryIsCountedSentAndListedAsSent()
        {
            // Creates inventory Shelf A counted by Anna, scans one item, enters 4 and confirms
            // leaving the row page before sending.
            Run("menu 2", "tap Create", "type Inventory Shelf A", "type Counted Anna", "tap Create", "tap Scan", "scan 7311070347305",
                "type QuantityEntry 4", "back", "answer Yes", "tap SendItem");

            var confirmation = Run("answer Yes");

            Assert.That(confirmation, Does.Contain("Inventory: Shelf A").And.Contain("Rye bread 750 g | 7311070347305 | 4"));
            Assert.That(Run("tap OK", "tap Sent"), Does.Contain("1. Shelf A | Rows | 1"));
        }

        [Test, Order(5)]
        public void ALabelOrderIsSent()
        {
            // A code that is no number, scanned from the search, gives an unknown-item row.
            Assert.That(Run("menu 3", "tap Create", "tap SearchItem", "tap Scan", "scan 12AB", "back"), Does.Contain("1. Unknown item | 12AB"));
            // The unknown row is deleted, a known code is scanned in its place, and the label
            // order is saved and sent; the confirmation must list one row.
            Run("delete 1", "tap Scan", "scan 7310865004703", "back", "answer Yes", "tap SendItem");

            Assert.That(Run("answer Yes"), Does.Contain("Sending succeeded").And.Contain("Rows: 1"));
        }

        [Test, Order(6)]
        public void DeliveriesAndMessagesAreFetchedOpenedAndClosed()
        {
            // The menu shows the unread deliveries in parentheses; opening the delivery drops the
            // count.
            Assert.That(Run("tap OK", "menu 4"), Does.Contain("4 Deliveries (1) |"));
            Assert.That(Run("select 1"), Does.Contain("T-5001").And.Contain("Freight class: Chilled").And.Contain("4 Deliveries |"));
            Assert.That(Run("tap CloseButton"), Does.Not.Contain("Freight class"));

            // notify 1 delivers a notification, after which the app shows the messages page with
            // two unread.
            var messages = Run("notify 1");

            Assert.That(messages, Does.Contain("New opening hours").And.Contain("Sale stop: Lemons 500 g").And.Contain("5 Messages (2) |"));
            // Opening a message shows its text and a close button; closing it lowers the unread
            // count to 1.
            Assert.That(Run("select 1"), Does.Contain("From January the store opens at 7.").And.Contain("button [CloseButton]"));
            Assert.That(Run("tap CloseButton"), Does.Not.Contain("button [CloseButton]").And.Contain("5 Messages (1) |"));
        }
    }
}
