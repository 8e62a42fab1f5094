/*
 * Extends the Forms WebView with a bindable Uri that mirrors the loaded address, plus single-slot
 * callbacks through which web content events reach the hosting page. The page registers one
 * handler each for Facebook login, Apple login, history updates, going back and refreshing. The
 * Invoke methods raise these handlers and do nothing when no handler is set or an argument is
 * null. Registering again replaces the earlier handler, and Cleanup clears all five. Two bindable
 * commands handle full screen content by pushing and popping a modal page.
 */
using System;
using System.Threading.Tasks;
using ValreVo.App.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValreVo.App
{
    public class HybridWebView : WebView
    {
        /// <summary>
        /// The page keeps this in step with Source each time it loads a new address, so the current
        /// URL can be read as a plain string.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(HybridWebView), default(string), BindingMode.OneWay, propertyChanged: null);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        Action<string> fbLoginAction;
        /// <summary>
        /// Each register method stores exactly one callback, so a second registration silently
        /// replaces the first.
        /// </summary>
        public void RegisterFBLoginAction(Action<string> callback)
        {
            fbLoginAction = callback;
        }

        Action<string> updateHistoryAction;
        public void RegisterUpdateHistoryAction(Action<string> callback)
        {
            updateHistoryAction = callback;
        }

        Action<AppleLoginModel, string> appleLoginAction;
        public void RegisterAppleLoginAction(Action<AppleLoginModel, string> callback)
        {
            appleLoginAction = callback;
        }

        Action go_back_action;
        public void RegisterGoBackAction(Action callback)
        {
            go_back_action = callback;
        }

        Action refresh_page_action;
        public void RegisterRefreshPageAction(Action callback)
        {
            refresh_page_action = callback;
        }

        /// <summary>
        /// Dropping the handlers releases the references to the page that registered them; any
        /// Invoke call after this returns without effect.
        /// </summary>
        public void Cleanup()
        {
            fbLoginAction = null;
            updateHistoryAction = null;
            appleLoginAction = null;
            go_back_action = null;
            refresh_page_action = null;
        }

        public void InvokeUpdateHistoryAction(string data)
        {
            // A null data string never reaches the handler, so a registered handler always
            // receives a non-null value.
            if (updateHistoryAction == null || data == null)
            {
                return;
            }
            updateHistoryAction.Invoke(data);
        }

        public void InvokeFBLoginAction(string data)
        {
            if (fbLoginAction == null || data == null)
            {
                return;
            }
            fbLoginAction.Invoke(data);
        }

        public void InvokeAppleLoginAction(AppleLoginModel model, string data)
        {
            // The handler runs only when both the model and the data string are present.
            if (appleLoginAction == null || model == null || data == null)
            {
                return;
            }
            appleLoginAction.Invoke(model, data);
        }

        public void InvokeGoBackAction()
        {
            if (go_back_action == null)
            {
                return;
            }
            go_back_action.Invoke();
        }

        public void InvokeRefreshPageAction()
        {
            if (refresh_page_action == null)
            {
                return;
            }
            refresh_page_action.Invoke();
        }

        #region WebEventsCommands

        /// <summary>
        /// Wraps the given view in a new page and pushes it modally over whatever MainPage is
        /// current; the command parameter must be a View for the cast to succeed.
        /// </summary>
        static async Task DefaultEnterAsync(View view)
        {
            var fullscreen = new ContentPage { Content = view };
            await Application.Current.MainPage.Navigation.PushModalAsync(fullscreen);
        }

        /// <summary>
        /// Pops the topmost modal page, which is the one DefaultEnterAsync pushed when the two
        /// commands are used in pairs.
        /// </summary>
        static async Task DefaultExitAsync()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// The default value is a single Command object created once, so every HybridWebView that
        /// does not set its own command shares it.
        /// </summary>
        public static readonly BindableProperty EnterFullScreenCommandProperty =
            BindableProperty.Create(propertyName: nameof(EnterFullScreenCommand),
                                    returnType: typeof(System.Windows.Input.ICommand),
                                    declaringType: typeof(HybridWebView),
                                    defaultValue: new Command(async view => await DefaultEnterAsync((View)view)));

        public System.Windows.Input.ICommand EnterFullScreenCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(EnterFullScreenCommandProperty); }
            set { SetValue(EnterFullScreenCommandProperty, value); }
        }

        /// <summary>
        /// Like the enter command, this default is shared across instances, and it ignores its
        /// parameter.
        /// </summary>
        public static readonly BindableProperty ExitFullScreenCommandProperty =
            BindableProperty.Create(propertyName: nameof(ExitFullScreenCommand),
                                    returnType: typeof(System.Windows.Input.ICommand),
                                    declaringType: typeof(HybridWebView),
                                    defaultValue: new Command(async _ => await DefaultExitAsync()));

        public System.Windows.Input.ICommand ExitFullScreenCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ExitFullScreenCommandProperty); }
            set { SetValue(ExitFullScreenCommandProperty, value); }
        }
        #endregion
    }
}
