// Stand-in for the phone: a plain stand-in for Xamarin.Forms' platform (a renderer and a device)
// on this machine, which has none. It runs the app on one main thread, shows the page on top as
// text, passes typed touches on, and keeps Application.Properties in a file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using BranchXamarinSDK;
using EvriTo;
using EvriTo.Renderers;
using EvriTo.CustomLayouts;
using LanbeZo.Helpers;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly object subscriber = new object();
        /// <summary>
        /// Every page is laid out in this fixed 360 by 640 area, unlike a device, where Forms gets
        /// the size of the real window.
        /// </summary>
        static readonly Rectangle screenBounds = new Rectangle(0, 0, 360, 640);
        static Thread mainThread;
        static List<Page> shownPages = new List<Page>();
        static Page rootPage;
        static string lastScreen;
        static VisualElement focused;
        static ActionSheetArguments pendingSheet;

        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>
        /// The file that keeps Application.Properties from one launch to the next.
        /// </summary>
        public static string DataFile { get; set; }

        public static App App { get; private set; }

        /// <summary>
        /// Sets up Forms' platform services and starts the main thread; later calls only take the
        /// new data file.
        /// </summary>
        public static void Init(string dataFile)
        {
            DataFile = dataFile;
            if (mainThread != null)
            {
                return;
            }
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            // Only a page on screen can show an alert, as on the phone.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                if (!shownPages.Contains(page))
                {
                    return;
                }
                Out.WriteLine("alert: " + args.Title + ": " + args.Message);
                // The alert is answered at once with true, where the phone waits for a tap, so
                // code awaiting DisplayAlert goes on without a pause.
                args.SetResult(true);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                Out.WriteLine("sheet: " + args.Title + " " + string.Join(" ", new[] { args.Cancel }.Concat(args.Buttons).Select(b => "(" + b + ")")));
                pendingSheet = args;
            });
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mainThread.Start();
        }

        /// <summary>
        /// Launches the app as the phone does: loads it, sends it start and opens the deep-link
        /// session from the given link, or from none.
        /// </summary>
        public static void Launch(string link)
        {
            Run(() =>
            {
                shownPages = new List<Page>();
                rootPage = null;
                lastScreen = null;
                App = new App();
                App.SendStart();
                Branch.GetInstance().Link = link;
                Branch.GetInstance().InitSession(App);
            });
        }

        /// <summary>
        /// Starts the stand-in for the company's services on this machine, on a free port, and
        /// points the app's service addresses at it.
        /// </summary>
        public static CompanyServices StartServices()
        {
            var services = CompanyServices.Start("http://127.0.0.1:0").Result;
            Settings.CRMEntityAPI_URL = services.BaseAddress;
            Settings.VipCodeAPI_URL = services.BaseAddress;
            Settings.SmartLinkAPI_URL = services.BaseAddress;
            Settings.AnalyticsAPI_URL = services.BaseAddress + "api/";
            return services;
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it.
        /// </summary>
        public static void Run(Action action)
        {
            if (Thread.CurrentThread == mainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static T Get<T>(Func<T> read)
        {
            T value = default;
            Run(() => value = read());
            return value;
        }

        /// <summary>
        /// Waits until the condition, read on the main thread, holds; false when the time runs out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            var deadline = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Get(condition))
            {
                if (DateTime.Now > deadline)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// The pages on screen: the top modal page, else the main page, down to the pages that
        /// show (a navigation page's current page, a flyout page's menu and detail).
        /// </summary>
        public static IReadOnlyList<Page> ShownPages => shownPages;

        /// <summary>
        /// Carries out one typed command.
        /// </summary>
        public static void Command(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "type":
                    var field = arg.Split('=', 2);
                    var entry = Visible().OfType<Entry>().FirstOrDefault(e => e.Placeholder == field[0].Trim());
                    if (entry == null)
                    {
                        Out.WriteLine("no entry: " + field[0].Trim());
                        break;
                    }
                    Focus(entry);
                    entry.Text = field.Length > 1 ? field[1].Trim() : "";
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "web":
                    Visible().OfType<HybridWebView>().First().InvokeAction(arg);
                    break;
                case "open":
                    App.SendSleep();
                    Branch.GetInstance().Link = arg;
                    App.SendResume();
                    break;
                case "offline":
                case "online":
                    CrossConnectivity.Current.IsConnected = parts[0] == "online";
                    break;
                case "answer":
                    var sheet = pendingSheet;
                    pendingSheet = null;
                    sheet?.SetResult(arg);
                    break;
                case "back":
                    if (App.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        App.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        shownPages.Last().Navigation.PopAsync();
                    }
                    break;
                default:
                    Out.WriteLine("unknown command: " + line);
                    break;
            }
        }

        static void Tap(string text)
        {
            var elements = Visible().ToList();
            var button = elements.OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                button.SendClicked();
                return;
            }
            // A phrase built word by word, as the terms sentence is, is tapped on its first word.
            var view = elements.OfType<Label>().Where(l => l.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                .OrderBy(l => l.Text == text ? 0 : 1)
                .FirstOrDefault(l => l.Text == text || (!string.IsNullOrEmpty(l.Text) && text.StartsWith(l.Text + " ")));
            if (view == null)
            {
                Out.WriteLine("nothing to tap: " + text);
                return;
            }
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        static void Focus(VisualElement element)
        {
            ((IElementController)focused)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = element;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        /// <summary>
        /// The screen as text: each shown page's type, then its visible elements in order.
        /// </summary>
        public static string Screen()
        {
            var lines = new List<string>();
            foreach (var page in shownPages)
            {
                lines.Add("== " + page.GetType().Name + " ==");
                Element run = null;
                foreach (var element in Visible(page))
                {
                    // Words of one sentence, or labels side by side, stand on one line.
                    var joined = element is Label && (element.Parent is WrapLayout || (element.Parent as StackLayout)?.Orientation == StackOrientation.Horizontal);
                    var text = Describe(element);
                    if (text == null)
                    {
                        continue;
                    }
                    if (joined && run == element.Parent)
                    {
                        lines[lines.Count - 1] += " " + text;
                    }
                    else
                    {
                        lines.Add(text);
                    }
                    run = joined ? element.Parent : null;
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Prints the screen when it changed since it was last printed, or when forced.
        /// </summary>
        public static void Print(bool force = false)
        {
            var screen = Screen();
            if (force || screen != lastScreen)
            {
                lastScreen = screen;
                Out.WriteLine(screen);
            }
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Entry entry:
                    return "[" + entry.Placeholder + "] " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                case Button button:
                    return "(" + button.Text + ")";
                case HybridWebView webView:
                    return "web: " + webView.Uri;
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "busy" : null;
                case Image image:
                    var source = (image.Source as UriImageSource)?.Uri?.ToString() ?? (image.Source as FileImageSource)?.File;
                    return string.IsNullOrEmpty(source) ? null : "<image: " + source + ">";
                default:
                    return null;
            }
        }

        static IEnumerable<Element> Visible()
        {
            return shownPages.SelectMany(Visible);
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        static IEnumerable<Page> Leaves(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    return Leaves(navigation.CurrentPage);
                case FlyoutPage flyout:
                    return Leaves(flyout.Flyout).Concat(Leaves(flyout.Detail));
                default:
                    return new[] { page };
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    if (queue.Count == 0)
                    {
                        Refresh();
                    }
                }
                catch (Exception ex)
                {
                    Out.WriteLine("error: " + ex);
                }
            }
        }

        /// <summary>
        /// What the platform does when the app changes its pages: a new main page drops the modal
        /// pages; the pages that now show are drawn, appear, and are printed.
        /// </summary>
        static void Refresh()
        {
            if (App?.MainPage == null)
            {
                return;
            }
            var navigation = App.MainPage.Navigation;
            if (rootPage != App.MainPage)
            {
                rootPage = App.MainPage;
                while (navigation.ModalStack.Count > 0)
                {
                    navigation.PopModalAsync(false);
                }
            }
            var pages = Leaves(navigation.ModalStack.LastOrDefault() ?? App.MainPage).ToList();
            if (!pages.SequenceEqual(shownPages))
            {
                foreach (var page in shownPages.Except(pages))
                {
                    page.SendDisappearing();
                }
                shownPages = pages;
                foreach (var page in pages)
                {
                    Draw(page);
                    page.SendAppearing();
                }
            }
            if (queue.Count == 0)
            {
                Print();
            }
        }

        /// <summary>
        /// Gives every element of the page what its renderer would: it is platform enabled, a
        /// scroll finishes at once, and the page is laid out on the screen.
        /// </summary>
        static void Draw(Page page)
        {
            foreach (var visual in new[] { page }.Concat(((IElementController)page).Descendants()).OfType<VisualElement>())
            {
                var scrollView = visual as ScrollView;
                if (scrollView != null && !visual.IsPlatformEnabled)
                {
                    ((IScrollViewController)scrollView).ScrollToRequested += (sender, args) =>
                    {
                        scrollView.SetScrolledPosition(args.ScrollX, args.ScrollY);
                        ((IScrollViewController)scrollView).SendScrollFinished();
                    };
                }
                visual.IsPlatformEnabled = true;
            }
            page.Layout(screenBounds);
        }

        static void Post(Action action)
        {
            queue.Add(action);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                queue.Add(() => callback(state));
            }

            public override void Send(SendOrPostCallback callback, object state)
            {
                Run(() => callback(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

            /// <summary>
            /// Always Light here; on a device this follows the system's theme setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            /// <summary>
            /// Fixed to Android whatever machine runs it, so Device.RuntimePlatform checks and
            /// OnPlatform values take their Android branch.
            /// </summary>
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Post(action);

            public Ticker CreateTicker() => new TimerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // Fixed sizes that ignore targetElementType and useOldSizes: Micro 10, Small 12,
                // Large 22, and every other size 14.
                return size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Large ? 22 : 14;
            }

            /// <summary>
            /// Every name gives Color.Default here, where Android looks up the named platform
            /// color.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return await new HttpClient().GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            /// <summary>
            /// The link is only printed; no browser opens.
            /// </summary>
            public void OpenUriAction(Uri uri) => Out.WriteLine("open: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }), null, interval, interval);
            }

            /// <summary>
            /// Ends the whole process at once, not just the app.
            /// </summary>
            public void QuitApplication() => Environment.Exit(0);

            /// <summary>
            /// A size from the text's length: 8 points a character on lines 20 points high.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Nothing native is measured: the font and heightConstraint play no part, and a
                // view with no text measures as one character, 8 by 20. A 50-character label in a
                // 200-wide space is 400 wide, so Ceiling(400 / 200) gives 2 lines and the size is
                // 200 by 40.
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Placeholder ?? "";
                var width = Math.Max(1, text.Length) * 8.0;
                var lines = width <= widthConstraint ? 1 : Math.Ceiling(width / widthConstraint);
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * 20));
            }
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            /// <summary>
            /// Animation ticks come every 16 ms from a timer posted to the main queue, not from the
            /// display's frame callbacks as on a device.
            /// </summary>
            protected override void EnableTimer() => timer = new Timer(_ => Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        /// <summary>
        /// The app's own storage, as image caching uses it: a folder in the temporary folder.
        /// </summary>
        class AppStorage : IIsolatedStorageFile
        {
            /// <summary>
            /// Unlike an app's own storage on the phone, this folder is shared by every run on the
            /// machine and is kept after the run ends.
            /// </summary>
            static readonly string root = Path.Combine(Path.GetTempPath(), "evrito-storage");

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(root, path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so Device.Styles keys such as BodyStyle find nothing here,
            /// while the platforms supply those styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties, kept as JSON in the data file.
        /// </summary>
        class PropertiesFile : IDeserializer
        {
            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                // The properties are read back by Json.NET rather than by Forms' own serializer,
                // so values come back as Json.NET reads them: a stored int, for instance, comes
                // back as a long.
                IDictionary<string, object> properties = File.Exists(DataFile)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(DataFile))
                    : new Dictionary<string, object>();
                return Task.FromResult(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DataFile)));
                lock (subscriber)
                {
                    File.WriteAllText(DataFile, JsonConvert.SerializeObject(properties));
                }
                return Task.CompletedTask;
            }
        }
    }
}
