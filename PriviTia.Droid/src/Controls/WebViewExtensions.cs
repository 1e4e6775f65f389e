/*
 * Lets C# code run JavaScript in a WebView and receive the result through a plain delegate. The
 * extension wraps the delegate in a Java-side IValueCallback whose OnReceiveValue forwards the
 * value, ignoring a null delegate.
 */
using Android.Runtime;
using Android.Webkit;
using System;

namespace PriviTia.Droid.Controls {

    public static class WebViewExtensions {

        class JavaScriptResult : Java.Lang.Object, IValueCallback {

            private readonly Action<Java.Lang.Object> callback;

            public JavaScriptResult(Action<Java.Lang.Object> callback) {
                this.callback = callback;
            }

            public void OnReceiveValue(Java.Lang.Object value) {
                callback?.Invoke(value);
            }

        }

        public static void EvaluateJavascript(this WebView webView, string script, Action<Java.Lang.Object> callback) {
            webView.EvaluateJavascript(script, new JavaScriptResult(callback));
        }

    }

}
