/*
 * Opens support screens by sending a request URI to InterfaceBroker, with a delegate that builds
 * the request's parameter dictionary. The plain overloads pass only the URI and parameters. The
 * callback overload uses RequestAsync and turns the response content into a string result. Each
 * call runs inside a using block around a new Logger, which is disposed when the broker call
 * returns.
 */
using System.Collections.Generic;
using System;
using Valrinor.SDK.Internal;
using Valrinor.Internal;

namespace Valrinor.SDK
{
    
    public sealed class NZSupport
    {
        /// <summary>
        /// Shows the Customer Service View.
        /// </summary>
        public static void ShowCSView()
        {
            using (new Logger())
            {
                // The parameters are passed as a delegate rather than a dictionary, so they are
                // built only when the broker invokes it. This view sends an empty set.
                InterfaceBroker.Request("Valrinor://Support.showCSView", 
                    () => { return new Dictionary<string, object>(); });
            }            
        }

        /// <summary>
        /// Shows the Notice View.
        /// </summary>
        [Obsolete()]
        public static void ShowNoticeView()
        {
            using (new Logger())
            {
                InterfaceBroker.Request("Valrinor://Support.showNoticeView", 
                    () => { return new Dictionary<string, object>(); });
            }
        }

        /// <summary>
        /// Shows the Notice View with key.
        /// </summary>
        /// <param name="noticeKey">Notice key.</param>
        public static void ShowNoticeView(string noticeKey)
        {
            using (new Logger())
            {
                InterfaceBroker.Request("Valrinor://Support.showNoticeView", 
                    () => { 

                    var dictionary = new Dictionary<string, object>();
                    // The key is added even when noticeKey is null, so the entry is always
                    // present.
                    dictionary.Add("noticeKey", noticeKey);

                    return dictionary; 
                });
            }
        }

        /// <summary>
        /// Shows the Notice View with callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void ShowNoticeView(Action<NZResult<string>> callback)
        {
            using (new Logger())
            {
                // The converter lambda below turns the raw code and content into the string that
                // the callback receives.
                InterfaceBroker.RequestAsync("Valrinor://Support.showNoticeView", 
                    () => { return new Dictionary<string, object>(); },
                    (code, description, content) => {
                        // A string comes back only on success with a deepLinkUrl entry; a value of
                        // another type there would throw on the cast.
                        if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl"))
                        {
                            return (string)content["deepLinkUrl"];
                        }
                        // Any other code, or a missing key, gives a null string.
                        return null;
                    },
                    null, callback);
            }
        }

        /// <summary>
        /// Shows the Event View with key.
        /// </summary>
        /// <param name="eventKey">Event key.</param>
        public static void ShowEventView(string eventKey)
        {
            using (new Logger())
            {
                InterfaceBroker.Request("Valrinor://Support.showEventView", 
                    () => {

                    var dictionary = new Dictionary<string, object>();
                    // As with noticeKey, a null eventKey is still sent under its key.
                    dictionary.Add("eventKey", eventKey);

                    return dictionary; 
                });
            }
        }
    }
}
