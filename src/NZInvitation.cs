/*
 * Opens native invitation screens through InterfaceBroker. Each feature has a blocking version
 * that calls Acquire and a callback version that runs the blocking one through Async.RunAsync and
 * passes its result to the callback.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public class NZInvitation
    {
        /// <summary>
        /// Private, so outside code reaches it only through the callback overload; it sends an
        /// empty argument map with a null converter.
        /// </summary>
        static NZResult ShowShareCouponPopup()
        {
            using (var logger = new Logger())
            {
                return InterfaceBroker.Request(
                        "Valrinor://Invitation.showShareCouponPopup",
                        () => new Dictionary<string, object>(),
                        null)
                    .Acquire();
            }
        }

        public static void ShowShareCouponPopup(Action<NZResult> callback)
        {
            Async.RunAsync(
                () => ShowShareCouponPopup(),
                callback);
        }

        public static NZResult<string> ShowInvitationWebView()
        {
            using (var logger = new Logger())
            {
                return InterfaceBroker.Request<string>(
                        "Valrinor://Invitation.showInvitationWebView",
                        () => new Dictionary<string, object>(),
                        (code, description, content) =>
                        {
                            // On Success the content is the "deepLinkUrl" string from the reply;
                            // any other code yields null content.
                            if (code == NZResult.NZResultCode.Success)
                            {
                                return (string)content["deepLinkUrl"];
                            }
                            return null;
                        },
                        null)
                    .Acquire();
            }
        }

        public static void ShowInvitationWebView(Action<NZResult<string>> callback)
        {
            Async.RunAsync(
                () => ShowInvitationWebView(),
                callback);
        }
    }
}
