using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;



namespace Valrinor.SDK
{
    /**
     * {@ko 유틸리티}
     * {@en Utility}
     *
     * @since
     *   0.1.0-256
     **/
    public sealed class NZUtility
    {

        /**
        * {@ko 인앱 WebView 창을 표시}
        * {@en Show the in-app WebView.}
        *
        * @param url
        *   {@ko WebView를 통해 불러올 URL}
        *   {@en URL to be loaded in the WebView}
        *
        * @since
        *   1.0.0-589
        **/
		public static void ShowInAppWebView(string url)
		{
			// No callback is passed, so the outcome and any deep link are discarded.
			_ShowInAppWebView(url, null);
    	}


        /**
         * {@ko 인앱 WebView 창을 표시}
         * {@en Show the in-app WebView.}
         *
         * @param url
         *   {@ko WebView를 통해 불러올 URL}
         *   {@en URL to be loaded in the WebView}
         *
         * @param callback
         *   {@ko 수행 결과 콜백.}
         *   {@en Callback with result.}
         *
         * @since
         *   1.1.1-616
         **/
        public static void ShowInAppWebView(string url, System.Action<NZResult<string>> callback)
        {
            _ShowInAppWebView(url, callback);
        }
        
		/// <summary>
		/// Both public overloads drop the returned Future. Results reach the caller only through
		/// callback.
		/// </summary>
		static Future<NZResult<string>> _ShowInAppWebView(string url, System.Action<NZResult<string>> callback)
		{
			using(var logger = new Valrinor.Internal.Logger()) {
                return InterfaceBroker.RequestAsync<string>("Valrinor://Utility.showInAppWebView",
                                               	() => new Dictionary<string, object> {
				                           	    	{ "url", url }
				                           		},
				                               	(code, description, content) => {
				                           				// Content is the "deepLinkUrl" string only on
				                           				// success with that key present. Otherwise it is
				                           				// null, including on success without a deep link.
				                           				if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl")) {
				                           							return (string)content["deepLinkUrl"];
				                           				}
				                           				return null;
                                               	},
                                               	callback: callback); 
			}
		}

    }

}
