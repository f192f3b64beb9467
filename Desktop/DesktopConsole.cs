/*
 * The typed-command console of the desktop start (renderer and device stand-in, the host's part):
 * it shows the current page as text once the app is idle, and turns each typed command into what a
 * touch, a key or the scanner does on a device, on the real pages, bindings and commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OrderCentral.CustomViews;
using OrderCentral.Xamarin.Views;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Desktop
{
    /// <summary>
    /// Commands are read on a thread other than the main loop and posted to MainLoop to run there.
    /// Show rebuilds _targets and _items, and commands look them up by name or by number, so a
    /// command can only reach what the last printed page listed. ReadCommands must not run on the
    /// main loop thread, because it blocks until work posted to that loop releases _shown.
    /// </summary>
    public class DesktopConsole
    {
        /// <summary>
        /// Starts at zero and is released once per finished Show. ReadCommands waits once before
        /// the first command and once after each one, so input never runs ahead of the printed
        /// page.
        /// </summary>
        private readonly SemaphoreSlim _shown = new SemaphoreSlim(0);
        /// <summary>
        /// Pages that got SendAppearing and no SendDisappearing since, kept in the order of the
        /// shown page chain.
        /// </summary>
        private readonly List<Page> _appeared = new List<Page>();
        /// <summary>
        /// Named controls from the last Show. Kind is one of tab, toolbar, search, entry, date,
        /// switch, button or tap, and Item is set only for tabs, where it holds the child page.
        /// </summary>
        private readonly List<(string Kind, string Name, Element Element, object Item)> _targets = new List<(string, string, Element, object)>();
        /// <summary>
        /// List rows from the last Show, numbered from 1 in print order across every list on the
        /// page. Group and Index are what NotifyRowTapped needs.
        /// </summary>
        private List<(ListView List, object Item, int Group, int Index)> _items = new List<(ListView, object, int, int)>();
        /// <summary>
        /// The scanner found by the last Show; null tells the scan command that the page has none.
        /// </summary>
        private ScannerView _scannerView;
        // The scanner device of ScannerViewRenderer: it reads from a new scanner view on, pauses
        // after each code and follows the scanner button and cleanup messages.
        private ScannerView _scanningView;
        /// <summary>
        /// Whether the scanner takes a code right now. Scan clears it after each code, the scanner
        /// button message sets it, and the cleanup message clears it.
        /// </summary>
        private bool _scanning;
        /// <summary>
        /// A code typed while the scanner was paused, held until the button message turns scanning
        /// on.
        /// </summary>
        private string _aimedCode;
        // The bytes each image address gave when it was first shown; null when loading failed.
        private readonly Dictionary<Uri, long?> _loadedImages = new Dictionary<Uri, long?>();

        public DesktopConsole()
        {
            // When the button turns scanning on and a code is held, the code is cleared and its
            // scan is posted, so it runs on the main loop after this handler returns.
            MessagingCenter.Subscribe<Interfaces.IBarcodeScannerHandler, bool>(this, "ScannerButtonTappedCustomRenderer", (sender, isOn) =>
            {
                _scanning = isOn;
                if (isOn && _aimedCode != null)
                {
                    var code = _aimedCode;
                    _aimedCode = null;
                    MainLoop.Post(() => Scan(code));
                }
            });
            // Cleanup only pauses scanning; a held code stays in _aimedCode.
            MessagingCenter.Subscribe<object>(this, "ScannerCleanup", sender => _scanning = false);
        }

        public void ReadCommands(TextReader input)
        {
            // Blocks until the first page has been printed.
            _shown.Wait();
            string line;
            // End of input (ReadLine returning null) ends the loop just as quit does.
            while ((line = input.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length == 0)
                    continue;
                Console.WriteLine("> " + command);
                if (command == "quit")
                    break;
                // Execute runs on the main loop; this thread then waits until the resulting page
                // has been printed.
                MainLoop.Post(() => Execute(command));
                ShowWhenIdle();
                _shown.Wait();
            }
            // On leaving, the app is paused as on a device, then the loop is stopped so
            // MainLoop.Run returns.
            MainLoop.Post(() =>
            {
                DesktopHost.OnPause();
                MainLoop.Stop();
            });
        }

        /// <summary>Shows the current page once no work has run for a short while.</summary>
        public void ShowWhenIdle()
        {
            // Polls every 100 ms. The app counts as idle once the queue is empty and no action has
            // started or ended for 500 ms, because LastActivity is stamped before and after each
            // action.
            new Thread(() =>
            {
                do
                {
                    Thread.Sleep(100);
                } while (MainLoop.Pending > 0 || DateTime.UtcNow - MainLoop.LastActivity < TimeSpan.FromMilliseconds(500));
                // The check and the print are posted so that they read the pages on the main
                // thread.
                MainLoop.Post(() =>
                {
                    // When the page chain changed, the Appearing handlers may have queued work, so
                    // another idle round runs and _shown is not released yet.
                    if (SyncAppearing())
                    {
                        // Appearing may start more work; show the page once that has run.
                        ShowWhenIdle();
                        return;
                    }
                    Show();
                    _shown.Release();
                });
            }) { IsBackground = true }.Start();
        }

        private void Execute(string command)
        {
            // The verb is the text before the first space. For example, "type Name  Bob" gives
            // verb "type" and rest "Name  Bob".
            var verb = command.Split(' ')[0];
            var rest = command.Substring(verb.Length).Trim();
            try
            {
                switch (verb)
                {
                    case "menu":
                        SelectMenu(int.Parse(rest));
                        break;
                    case "tap":
                        Tap(rest);
                        break;
                    case "type":
                        TypeText(rest);
                        break;
                    case "select":
                        Select(int.Parse(rest));
                        break;
                    case "delete":
                        Delete(int.Parse(rest));
                        break;
                    case "toggle":
                        var toggle = (Switch)Find(rest, "switch").Element;
                        toggle.IsToggled = !toggle.IsToggled;
                        break;
                    case "scan":
                        if (_scannerView == null)
                            Console.WriteLine("No scanner on this page.");
                        else if (_scanning)
                            Scan(rest);
                        else
                        {
                            // The scanner is paused: the user presses the scan button and then aims.
                            _aimedCode = rest;
                            // Taps the first target whose element's grandparent is an
                            // IconizedButtonView. If there is none, First throws
                            // InvalidOperationException, which the filter below does not catch, so
                            // MainLoop.Run prints it as unhandled.
                            Tap(_targets.First(target => target.Element.Parent?.Parent is CustomViews.IconizedButtonView).Name);
                        }
                        break;
                    case "notify":
                        // MainActivity.OnNewIntent: a tapped notification passes its type to the app.
                        ((App)Application.Current).ChangeTab(int.Parse(rest));
                        break;
                    case "back":
                        DesktopHost.OnBackPressed();
                        break;
                    case "answer":
                        if (!DesktopHost.Answer(rest))
                            Console.WriteLine("No dialog waits for an answer.");
                        break;
                    case "pause":
                        DesktopHost.OnPause();
                        break;
                    case "resume":
                        DesktopHost.OnResume();
                        break;
                    default:
                        Console.WriteLine("Commands: menu N, tap NAME, type NAME TEXT, select N, delete N, toggle NAME, scan CODE, notify TYPE, back, answer TEXT, pause, resume, quit");
                        break;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Throws InvalidCastException when MainPage is not a RootPage.
        /// </summary>
        private static RootPage Root => (RootPage)Application.Current.MainPage;

        /// <summary>
        /// Numbers are 1-based over MenuEntries. The menu is presented, then the entry is selected
        /// in its list.
        /// </summary>
        private void SelectMenu(int number)
        {
            var entries = MenuEntries();
            if (number < 1 || number > entries.Count)
                throw new ArgumentException("No menu entry " + number);
            var (list, item, _) = entries[number - 1];
            Root.IsPresented = true;
            list.SelectedItem = item;
        }

        /// <summary>
        /// Main list entries come first and settings follow, so numbering continues: with 3 main
        /// items and 2 settings, the settings are 4 and 5. A null ItemsSource counts as empty.
        /// </summary>
        private static List<(ListView List, object Item, string Title)> MenuEntries()
        {
            var master = (RootPageMaster)Root.Master;
            return new[] { master.ListView, master.SettingsList }
                .SelectMany(list => (list.ItemsSource ?? new object[0]).Cast<object>()
                    .Select(item => (list, item, CellText(list, item))))
                .ToList();
        }

        /// <summary>
        /// Clearing _scanning before sending makes the scanner pause after each code. The message
        /// goes out with _scannerView as its sender.
        /// </summary>
        private void Scan(string code)
        {
            _scanning = false;
            MessagingCenter.Send<object, string>(_scannerView, "BarcodeRecoginized", code);
        }

        private void Tap(string name)
        {
            // "Send".StartsWith(name) is tested, so "tap se" or "tap s" goes to the host's send
            // button while it is shown, before any page target.
            if (Matches("Send", name) && DesktopHost.SendButtonShown)
            {
                DesktopHost.OnSendClick();
                return;
            }
            var target = Find(name, "button", "toolbar", "tap", "tab");
            // A disabled element or any disabled ancestor blocks the tap, as on screen.
            for (var element = target.Element; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    Console.WriteLine($"'{name}' is disabled.");
                    return;
                }
            }
            switch (target.Element)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    break;
                // A tab target's Item holds the child page to switch to.
                case TabbedPage tabbedPage:
                    tabbedPage.CurrentPage = (Page)target.Item;
                    break;
                case View view:
                    // Every tap recognizer on the view is fired through the non-public SendTapped,
                    // found by reflection.
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .Invoke(recognizer, new object[] { view });
                    break;
            }
        }

        private void TypeText(string rest)
        {
            string name, text;
            // A quoted name may contain spaces: type "Order no" 42 gives name "Order no" and text
            // "42". With no closing quote, Substring throws ArgumentOutOfRangeException, which
            // Execute reports because it is an ArgumentException.
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                name = rest.Substring(1, end - 1);
                text = rest.Substring(end + 1).Trim();
            }
            else
            {
                // Unquoted, the first word is the name and the remainder is the text; with no
                // space the text is empty.
                var space = rest.IndexOf(' ');
                name = space < 0 ? rest : rest.Substring(0, space);
                text = space < 0 ? "" : rest.Substring(space + 1);
            }
            switch (Find(name, "entry", "search", "date").Element)
            {
                case SearchBar searchBar:
                    searchBar.Text = text;
                    searchBar.OnSearchButtonPressed();
                    break;
                case Entry entry:
                    // Focus, text, Completed and Unfocus are raised in that order, so handlers on
                    // each of these events run as they would while a user edits.
                    entry.Focus();
                    entry.Text = text;
                    entry.SendCompleted();
                    entry.Unfocus();
                    if (entry is CustomViews.NumericEntry)
                        MessagingCenter.Send<object>(entry, "NumericEntryLostFocus"); // as NumericEntryCustomRenderer
                    break;
                case DatePicker datePicker:
                    // Parsed with the current culture; text that does not parse raises
                    // FormatException, which Execute reports.
                    datePicker.Date = DateTime.Parse(text);
                    break;
            }
        }

        private void Select(int number)
        {
            var (list, item, group, index) = Item(number);
            // Grouped lists need both the group and the index within the group.
            if (list.IsGroupingEnabled)
                list.NotifyRowTapped(group, index);
            else
                list.NotifyRowTapped(index);
        }

        private void Delete(int number)
        {
            var (list, item, _, _) = Item(number);
            // Builds a fresh cell for the item from the list's template and activates its first
            // destructive context action. A missing template (null cell) or no such action gives
            // the same ArgumentException.
            var cell = CreateCell(list, item);
            var action = cell?.ContextActions.FirstOrDefault(menuItem => menuItem.IsDestructive)
                         ?? throw new ArgumentException("Item " + number + " has no Delete action");
            ((IMenuItemController)action).Activate();
        }

        private (ListView List, object Item, int Group, int Index) Item(int number)
        {
            // Numbers are 1-based, as printed.
            if (number < 1 || number > _items.Count)
                throw new ArgumentException("No list item " + number);
            return _items[number - 1];
        }

        private (string Kind, string Name, Element Element, object Item) Find(string name, params string[] kinds)
        {
            // An exact case-insensitive name wins first, then the first prefix match in print
            // order. With targets "Save" and "Save all", "save" picks "Save" and "sa" picks
            // whichever was printed first.
            var candidates = _targets.Where(target => kinds.Contains(target.Kind)).ToList();
            var found = candidates.FirstOrDefault(target => string.Equals(target.Name, name, StringComparison.OrdinalIgnoreCase));
            // A default tuple has a null Element, so that means nothing was found.
            if (found.Element == null)
                found = candidates.FirstOrDefault(target => Matches(target.Name, name));
            if (found.Element == null)
                throw new ArgumentException($"No {string.Join("/", kinds)} named '{name}' on this page");
            return found;
        }

        /// <summary>
        /// Targets without a name never match.
        /// </summary>
        private static bool Matches(string targetName, string name) =>
            targetName != null && targetName.StartsWith(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>The page the user sees: an open modal page, else the menu when it is open, else the detail's current page.</summary>
        private static List<Page> ShownPages()
        {
            // If any page in the root chain has a modal stack, the last modal found replaces the
            // whole chain with its own chain.
            var pages = Chain(Root);
            var modal = pages.SelectMany(shown => shown.Navigation.ModalStack).LastOrDefault();
            return modal == null ? pages : Chain(modal);
        }

        private static List<Page> Chain(Page page)
        {
            var pages = new List<Page>();
            while (page != null)
            {
                pages.Add(page);
                // Follows the visible child: the master when presented, else the detail; for
                // navigation and tabbed pages, the current page. The chain ends at a page of any
                // other kind.
                page = page is MasterDetailPage masterDetail ? (masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail)
                    : page is NavigationPage navigation ? navigation.CurrentPage
                    : page is TabbedPage tabbed ? tabbed.CurrentPage
                    : null;
            }
            return pages;
        }

        /// <summary>As a renderer does: pages that leave the screen disappear, pages that come appear.</summary>
        private bool SyncAppearing()
        {
            var shown = ShownPages();
            // Computed before the updates below, so a change in order alone also counts as
            // changed.
            var changed = !shown.SequenceEqual(_appeared);
            // Leaving pages disappear in reverse order, deepest first. The internal Send methods
            // are reached by reflection.
            foreach (var page in _appeared.Except(shown).Reverse().ToList())
            {
                typeof(Page).GetMethod("SendDisappearing", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(page, null);
                _appeared.Remove(page);
            }
            // New pages appear in chain order, from the root side down.
            foreach (var page in shown.Except(_appeared).ToList())
            {
                typeof(Page).GetMethod("SendAppearing", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(page, null);
                _appeared.Add(page);
            }
            return changed;
        }

        private void Show()
        {
            // All lookups are reset, so commands see only what this print lists.
            _targets.Clear();
            _items = new List<(ListView, object, int, int)>();
            _scannerView = null;
            var text = new StringBuilder();
            // The last page of the chain is the one on screen.
            var page = ShownPages().Last();
            var tabbed = ShownPages().OfType<TabbedPage>().LastOrDefault();
            text.AppendLine($"== {Title(page)} ==");
            if (tabbed != null)
            {
                foreach (var child in tabbed.Children)
                {
                    // Each tab target holds the tabbed page as its element and the child page as
                    // its item.
                    _targets.Add(("tab", child.Title, tabbed, child));
                }
                text.AppendLine("  tabs: " + string.Join(" | ", tabbed.Children.Select(child => child == tabbed.CurrentPage ? $"[{child.Title}]" : child.Title)));
            }
            // Toolbar items are gathered from every page in the shown chain.
            foreach (var toolbarItem in ShownPages().SelectMany(shown => shown.ToolbarItems))
            {
                _targets.Add(("toolbar", toolbarItem.Text, toolbarItem, null));
                text.AppendLine($"  toolbar: {toolbarItem.Text}");
            }
            // Send is only printed here; Tap handles it through DesktopHost.
            if (DesktopHost.SendButtonShown)
                text.AppendLine("  toolbar: Send");
            Describe(page, page, text, "  ");
            text.AppendLine("  menu: " + string.Join(" | ", MenuEntries().Select((entry, i) => $"{i + 1} {entry.Title}")));
            Console.Write(text.ToString());
        }

        /// <summary>
        /// Falls back to the type name when the page has no title.
        /// </summary>
        private static string Title(Page page) => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;

        private void Describe(Element element, Element root, StringBuilder text, string indent)
        {
            // A panel slid out of the screen (the product detail when closed) is not shown.
            if (element is VisualElement visual && (!visual.IsVisible || Math.Abs(visual.TranslationX) >= 1000))
                return;
            // XamlName is computed for every element and used as the preferred name in the cases
            // below.
            var name = XamlName(element);
            switch (element)
            {
                case ScannerView scanner:
                    _scannerView = scanner;
                    // Scanning starts on a scanner view not seen before; the same view keeps its
                    // paused or running state across prints.
                    if (_scanningView != scanner)
                        (_scanningView, _scanning) = (scanner, true);
                    text.AppendLine(indent + (_scanning ? "scanner (scan CODE)" : "scanner (paused)"));
                    return;
                // Labels with gesture recognizers skip this case and reach the tappable-view case
                // below. A printed label still falls through to its children.
                case Label label when !string.IsNullOrWhiteSpace(Printable(label.Text)) && label.GestureRecognizers.Count == 0:
                    text.AppendLine(indent + Printable(label.Text));
                    break;
                case SearchBar searchBar:
                    Add("search", name ?? searchBar.Placeholder, element, $"search '{name ?? searchBar.Placeholder}': {searchBar.Text}", text, indent);
                    return;
                case Entry entry:
                    // The name comes from x:Name, else the placeholder, else the text of the Label
                    // just before it. A non-empty password prints as ****.
                    var entryName = name ?? (string.IsNullOrEmpty(entry.Placeholder) ? LabelBefore(entry) : entry.Placeholder);
                    Add("entry", entryName, element, $"entry '{entryName}': {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text)}", text, indent);
                    return;
                case DatePicker datePicker:
                    Add("date", name ?? "date", element, $"date '{name ?? "date"}': {datePicker.Date:yyyy-MM-dd}", text, indent);
                    return;
                case Switch toggle:
                    var toggleName = name ?? LabelBefore(toggle);
                    Add("switch", toggleName, element, $"switch '{toggleName}': {(toggle.IsToggled ? "on" : "off")}", text, indent);
                    return;
                case Button button:
                    // Buttons that show only an icon glyph are named by the path their Command is
                    // bound to.
                    var buttonName = string.IsNullOrWhiteSpace(Printable(button.Text)) ? BindingPath(button, Button.CommandProperty) : button.Text;
                    Add("button", buttonName, element, $"button [{buttonName}]", text, indent);
                    return;
                case ListView list:
                    DescribeList(list, text, indent);
                    return;
                case Image image when image.Source != null && !image.Source.IsEmpty:
                    text.AppendLine(indent + "image: " + ImageText(image));
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // The caption is the x:Name, else the view's visible labels joined, else the
                    // binding path of the first tap recognizer's command.
                    var caption = name ?? string.Join(" ", Labels(view));
                    if (caption.Length == 0)
                        caption = BindingPath(view.GestureRecognizers.OfType<TapGestureRecognizer>().First(), TapGestureRecognizer.CommandProperty);
                    Add("tap", caption, element, $"button [{caption}]", text, indent);
                    return;
            }
            // Cases that return above do not descend into children; all other elements do.
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Describe(child, root, text, indent);
            }
        }

        /// <summary>An image's source; an address is loaded once, as a renderer does, through the source's own stream.</summary>
        private string ImageText(Image image)
        {
            // Sources other than an address print their file name or their ToString.
            if (!(image.Source is UriImageSource uri))
                return image.Source is FileImageSource file ? file.File : image.Source.ToString();
            // Each address is loaded once and cached, including failures as null. Task.Run keeps
            // the awaits off the main loop's synchronization context; the main thread is blocked
            // in .Result, so a continuation posted to that queue would never run.
            if (!_loadedImages.TryGetValue(uri.Uri, out var bytes))
            {
                _loadedImages[uri.Uri] = bytes = Task.Run(async () =>
                {
                    using (var stream = await uri.GetStreamAsync())
                    {
                        if (stream == null)
                            return (long?)null;
                        var copy = new MemoryStream();
                        await stream.CopyToAsync(copy);
                        return copy.Length;
                    }
                }).Result;
            }
            // A CachedImage's file error placeholder is named in the line when loading failed.
            var placeholder = ((image as FFImageLoading.Forms.CachedImage)?.ErrorPlaceholder as FileImageSource)?.File;
            return bytes == null ? $"{uri.Uri} (failed{(placeholder == null ? "" : ", shows " + placeholder)})" : $"{uri.Uri} ({bytes} bytes)";
        }

        private void Add(string kind, string name, Element element, string line, StringBuilder text, string indent)
        {
            _targets.Add((kind, name, element, null));
            text.AppendLine(indent + line);
        }

        private void DescribeList(ListView list, StringBuilder text, string indent)
        {
            // When grouping is on, each item of ItemsSource is itself a group to enumerate;
            // otherwise the whole source is one group. A null source counts as empty.
            var groups = list.IsGroupingEnabled
                ? (list.ItemsSource ?? new object[0]).Cast<IEnumerable>().ToList()
                : new List<IEnumerable> { list.ItemsSource ?? new object[0] };
            for (var group = 0; group < groups.Count; group++)
            {
                if (list.IsGroupingEnabled)
                    text.AppendLine(indent + "-- " + (list.GroupHeaderTemplate != null ? CellText(list, groups[group], list.GroupHeaderTemplate) : groups[group].ToString()));
                var index = 0;
                foreach (var item in groups[group])
                {
                    // The number printed is _items.Count after the add, so rows continue across
                    // lists: if a first list has 3 rows, the next list starts at 4.
                    _items.Add((list, item, group, index++));
                    // The selected item is compared by reference.
                    text.AppendLine($"{indent}{_items.Count}. {CellText(list, item)}{(item == list.SelectedItem ? "  (selected)" : "")}");
                }
            }
        }

        private static Cell CreateCell(ListView list, object item, DataTemplate template = null)
        {
            template = template ?? list.ItemTemplate;
            // A template selector is resolved per item.
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            if (template == null)
                return null;
            var cell = (Cell)template.CreateContent();
            // Parent and binding context are set as the list would set them, so bound texts and
            // context actions read the item.
            cell.Parent = list;
            cell.BindingContext = item;
            return cell;
        }

        private static string CellText(ListView list, object item, DataTemplate template = null)
        {
            switch (CreateCell(list, item, template))
            {
                case TextCell textCell:
                    // Text and detail are joined with empty parts dropped, so "A" and "" give "A".
                    return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(part => !string.IsNullOrEmpty(part)));
                case ViewCell viewCell:
                    // Joins every visible label in the cell's view; any other cell kind, or no
                    // cell, falls back to the item's ToString.
                    return string.Join(" | ", Labels(viewCell.View));
                default:
                    return item?.ToString();
            }
        }

        private static IEnumerable<string> Labels(Element element)
        {
            // Depth-first; an invisible element hides its whole subtree.
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label && !string.IsNullOrWhiteSpace(Printable(label.Text)))
                yield return Printable(label.Text);
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var text in Labels(child))
                    yield return text;
        }

        /// <summary>Drops the icon-font glyphs, which show nothing as text.</summary>
        private static string Printable(string text) =>
            text == null ? null : new string(text.Where(c => c < '\ue000' || c > '\uf8ff').ToArray()).Trim();

        private static string LabelBefore(View view)
        {
            // Only the sibling directly before the view in the same layout counts, and only if it
            // is a Label; its raw text is returned.
            if (view.Parent is Layout<View> layout)
            {
                var index = layout.Children.IndexOf(view);
                if (index > 0 && layout.Children[index - 1] is Label label)
                    return label.Text;
            }
            return null;
        }

        /// <summary>The path a property is bound to, such as the command of an icon-only button.</summary>
        private static string BindingPath(BindableObject bindable, BindableProperty property)
        {
            // Reads the binding through BindableObject's non-public GetContext; the result is null
            // when the property has no Binding.
            var context = typeof(BindableObject).GetMethod("GetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bindable, new object[] { property });
            var binding = context?.GetType().GetField("Binding")?.GetValue(context) as Binding;
            return binding?.Path;
        }

        /// <summary>The x:Name of an element: the field of its XAML root that holds it.</summary>
        private static string XamlName(Element element)
        {
            // Checks the private instance fields of each ancestor, nearest first, and returns the
            // name of the first field that holds this element.
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                var field = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) == element);
                if (field != null)
                    return field.Name;
            }
            return null;
        }
    }
}
