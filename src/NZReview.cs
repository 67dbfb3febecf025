/*
 * Exposes a server address string obtained from the native side through a blocking broker call on
 * every read of the property.
 */
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public class NZReview
    {
        /// <summary>
        /// Each read blocks on Acquire and nothing is cached, so repeated reads repeat the request;
        /// the value is null unless the code is Success, contents is non-null and it holds the key.
        /// </summary>
        public static string reviewServerAddress
        {
            get
            {
                return InterfaceBroker.Request<string>(
                        "Valrinor://Review.getReviewServerAddress",
                        () => null,
                        (code, description, contents) =>
                        {
                            if (code == NZResult.NZResultCode.Success
                                    && contents != null
                                    && contents.ContainsKey("reviewServerAddress"))
                            {
                                return (string)contents["reviewServerAddress"];
                            }
                            return null;
                        },
                        null).Acquire().content;
            }
        }
    }
}
