// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the activity that shows
// the app's pages on the stand-in device, and the web view renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>
        /// Ignores the activity and bundle and only sets the platform services, the resource
        /// provider and the exported renderers; Xamarin.Forms' Android Init also keeps the activity
        /// as the platform's context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.IsMainThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            /// <summary>
            /// Every named size is 14 here, whereas the Android platform gives each NamedSize its
            /// own value.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// Throws here, whereas the Android platform returns isolated storage; CreateTicker
            /// likewise throws instead of returning an animation ticker.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            /// <summary>
            /// Only prints the URI; Android would start an activity to view it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Phone.Write("device", $"open {uri}");
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public void QuitApplication() => Phone.Write("device", "quit");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Phone.Post(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }), null, interval, interval);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Always empty here, so no device styles are defined; the Android provider fills in text
        /// styles such as the body and title styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// A native Android view shown among Forms views.
    /// </summary>
    public class NativeViewWrapper : View
    {
        public NativeViewWrapper(global::Android.Views.View nativeView)
        {
            NativeView = nativeView;
        }

        public global::Android.Views.View NativeView { get; }
    }

    public static class LayoutExtensions
    {
        public static View ToView(this global::Android.Views.View view) => new NativeViewWrapper(view);
    }

    /// <summary>
    /// Keeps the element's CanGoBack in step with the Android web view and sends it Navigated when a page finishes.
    /// </summary>
    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        readonly WebViewRenderer renderer;

        public FormsWebViewClient(WebViewRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Every finished page is reported as a successful NewPage navigation; Xamarin.Forms'
        /// client also sends Navigating when a page starts and reports failed loads.
        /// </summary>
        public override void OnPageFinished(AWebView view, string url)
        {
            var controller = (IWebViewController)renderer.Element;
            if (controller == null)
            {
                return;
            }
            controller.CanGoBack = view.CanGoBack();
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
        }
    }

    public class WebViewRenderer : IRegisterable
    {
        readonly Context context;

        public WebViewRenderer(Context context)
        {
            this.context = context;
        }

        public WebView Element { get; private set; }
        public AWebView Control { get; private set; }

        /// <summary>
        /// Attaches the renderer to its element, or detaches it with null.
        /// </summary>
        public void SetElement(WebView element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                ((IWebViewController)oldElement).GoBackRequested -= OnGoBackRequested;
            }
            Element = element;
            Control = Control ?? new AWebView(context);
            OnElementChanged(new ElementChangedEventArgs<WebView>(oldElement, element));
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                ((IWebViewController)element).GoBackRequested += OnGoBackRequested;
                Load();
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null)
            {
                Control.SetWebViewClient(new FormsWebViewClient(this));
            }
        }

        void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        void OnGoBackRequested(object sender, EventArgs e)
        {
            if (Control.CanGoBack())
            {
                Control.GoBack();
            }
        }

        void Load()
        {
            // Only URL sources load here; Xamarin.Forms also loads HTML sources.
            if (Element.Source is UrlWebViewSource source)
            {
                Control.LoadUrl(source.Url);
            }
        }
    }

    /// <summary>
    /// Shows the application's pages on the stand-in device and passes it the phone's events.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        readonly List<WebViewRenderer> renderers = new List<WebViewRenderer>();
        Application application;
        Page shown;

        public void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(application.MainPage, true);
                }
            };
            application.ModalPushed += (s, e) => Show(e.Modal, false);
            application.ModalPopped += (s, e) => Show(application.MainPage, false);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => ShowAlert(alert));
            Show(application.MainPage, true);
            CheckForAppLink(Intent);
        }

        protected override void OnStart()
        {
            application.SendStart();
        }

        protected override void OnNewIntent(Intent intent)
        {
            CheckForAppLink(intent);
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Show(null, true);
            Phone.CloseDialog();
        }

        public override void OnBackPressed()
        {
            // The result of SendBackButtonPressed is ignored here, so back never closes the
            // activity; in Xamarin.Forms, an unhandled back press falls through to Android's
            // default, which finishes the activity.
            application.MainPage.SendBackButtonPressed();
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.Data != null)
            {
                application.SendOnAppLinkRequestReceived(new Uri(intent.Data.ToString()));
            }
        }

        static void ShowAlert(AlertArguments alert)
        {
            Phone.Write("alert", $"{alert.Title} | {alert.Message} | {string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}");
            var buttons = new Dictionary<string, Action> { [alert.Cancel] = () => alert.SetResult(false) };
            if (alert.Accept != null)
            {
                buttons[alert.Accept] = () => alert.SetResult(true);
            }
            Phone.Prompt(buttons, null, true);
        }

        /// <summary>
        /// The old page disappears (a replaced main page's renderers are detached); the new one is platform-enabled,
        /// its elements get their renderers, it is sent Appearing and printed with its tappable views numbered.
        /// </summary>
        void Show(Page page, bool replace)
        {
            if (replace)
            {
                renderers.ForEach(r => r.SetElement(null));
                renderers.Clear();
            }
            shown?.SendDisappearing();
            shown = page;
            if (page == null)
            {
                return;
            }
            page.IsPlatformEnabled = true;
            var taps = new List<Action>();
            var views = new List<string>();
            foreach (var element in Descendants(page))
            {
                // Only web views get renderers here, whereas Xamarin.Forms on Android gives every
                // element one.
                if (element is WebView webView && renderers.All(r => r.Element != webView) && Registrar.Registered.GetHandler<WebViewRenderer>(element.GetType(), this) is WebViewRenderer renderer)
                {
                    renderers.Add(renderer);
                    renderer.SetElement(webView);
                }
                if (element is View view && !(element is Layout))
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        taps.Add(() => tap.SendTapped(view));
                    }
                    views.Add($"{(tap != null ? $"{taps.Count}. " : "")}{view.GetType().Name}{Describe((view as Image)?.Source)}");
                }
            }
            page.SendAppearing();
            Phone.ShowTaps(taps);
            Phone.Write("screen", $"{page.GetType().Name}: {string.Join(", ", views)}");
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            return ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }

        /// <summary>
        /// An image from an embedded resource: its name and the byte size of the stream loaded from it.
        /// </summary>
        static string Describe(ImageSource source)
        {
            if (!(source is StreamImageSource streamSource))
            {
                return "";
            }
            var loader = (Delegate)streamSource.Stream.Target.GetType().GetFields().Select(f => f.GetValue(streamSource.Stream.Target)).OfType<Delegate>().FirstOrDefault();
            var name = loader?.Target?.GetType().GetFields().Select(f => f.GetValue(loader.Target)).OfType<string>().FirstOrDefault();
            using (var stream = streamSource.Stream(CancellationToken.None).Result)
            {
                return $" {name} {(stream == null ? "missing" : $"{stream.Length} bytes")}";
            }
        }
    }
}
