using System;
using Xamarin.Forms;

namespace EvriTo.Renderers
{
    /// <summary>
    /// A web view whose page can talk back: the platform side hands each message from the web app
    /// to InvokeAction, which passes it to the registered action.
    /// </summary>
    public class HybridWebView : View
    {
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void InvokeAction(string data)
        {
            action?.Invoke(data);
        }
    }
}
