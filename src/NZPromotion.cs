/*
 * Represents one promotion as a string-keyed dictionary and talks to the promotion endpoints
 * through InterfaceBroker.RequestAsync. Each operation has a private core method that returns a
 * Future. Synchronous overloads pass a null callback and call Acquire on that Future, while most
 * callback overloads pass their callback through and ignore the Future. Properties read fixed keys
 * with fallbacks of -1, null or NZPromotionApplyType.None, and Apply sends the promotion's own
 * dictionary back to the server.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
	[Serializable]
    public sealed class NZPromotion : NZObject<string, object>
    {
		internal NZPromotion (Dictionary<string, object> dic) : base (dic)
		{

		}

        /// <summary>
        /// Sent to the server by name through ToString; for example, Ending becomes the string
        /// Ending in the promotionType field.
        /// </summary>
        public enum NZPromotionType
        {
            Starting,
            Ending,        
            Hidden,
        }

        public enum NZPromotionApplyType
        {
            None,            
            Click,
            Show,
        }

		#region - attributes

        private static readonly string keySequence = "seq";
		private static readonly string keyName = "name";
        private static readonly string keyBeginTime = "beginTime";
        private static readonly string keyEndTime = "endTime";
        private static readonly string keyLinkUrl = "linkUrl";
        private static readonly string keyPortraitImageUrl = "portraitImageUrl";
        private static readonly string keyLandscapeImageUrl = "landscapeImageUrl";
        private static readonly string keyApplyType = "applyType";
        
        /// <summary>
        /// A value of -1 marks a missing sequence; beginTime and endTime use the same -1 fallback.
        /// </summary>
        public int sequence
        {
            get { return this.GetValueOrDefault<string, int>(keySequence, -1); }
        }

        public string name
        {
            get { return this.GetValueOrDefault<string, string>(keyName, null); }
        }

        public Int64 beginTime
        {
            get { return this.GetValueOrDefault<string, Int64>(keyBeginTime, -1); }
        }

        public Int64 endTime
        {
            get { return this.GetValueOrDefault<string, Int64>(keyEndTime, -1); }
        }

        public string linkUrl
        {
            get { return this.GetValueOrDefault<string, string>(keyLinkUrl, null); }
        }

        public string portraitImageUrl
        {
            get { return this.GetValueOrDefault<string, string>(keyPortraitImageUrl, null); }
        }

        public string landscapeImageUrl
        {
            get { return this.GetValueOrDefault<string, string>(keyLandscapeImageUrl, null); }
        }

        /// <summary>
        /// Falls back to None when the applyType field is absent.
        /// </summary>
        public NZPromotionApplyType applyType
        {
            get { return this.GetValueOrDefault<string, NZPromotionApplyType>(keyApplyType, NZPromotionApplyType.None); }
        }

		#endregion

        #region - static methods

        /// <summary>
        /// Builds the request from the type name and parses the promotions entry into a list. The
        /// Logger is disposed when this method returns, which happens as soon as RequestAsync hands
        /// back the Future.
        /// </summary>
        private static Future<NZResult<List<NZPromotion>>> _LoadPromotions(NZPromotionType type,
					  	           Action<NZResult<List<NZPromotion>>> callback)
        {
            using (var logger = new Logger())
            {
            	return InterfaceBroker.RequestAsync<List<NZPromotion>>(
                    "Valrinor://Promotion.loadPromotions",
                    delegate ()
                    {
                        var dic = new Dictionary<string, object>();
                        dic.Add("promotionType", type.ToString());
                        return dic;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        var promotions = new List<NZPromotion>();
                        // The Length check casts to object[], which an array of dictionaries
                        // satisfies through array covariance. A non-success code or an empty array
                        // leaves the list empty, not null.
                        if (code == NZResult.NZResultCode.Success &&
                            ((object[])contents["promotions"]).Length > 0)
                        {
                            foreach (Dictionary<string, object> v in (Dictionary<string, object>[])contents["promotions"])
                            {
                                promotions.Add(new NZPromotion(v));
                            }                            
                        }
                        return promotions;                          
                    },
                    null,
                    callback
                );
            }
        }

        /// <summary>
        /// Passes no callback and returns the value that Acquire produces from the Future.
        /// </summary>
        public static NZResult<List<NZPromotion>> LoadPromotions(NZPromotionType type)
        {            
            return _LoadPromotions(type, null).Acquire();
        }

		public static void LoadPromotions(NZPromotionType type,
						   				  Action<NZResult<List<NZPromotion>>> callback)							  
        {
            _LoadPromotions(type, callback);
        }

        /// <summary>
        /// Adapts the two-argument callback by unpacking result.content from the single-argument
        /// form, so both overloads share one request path.
        /// </summary>
        public static void LoadPromotions(NZPromotionType type,
						   				  Action<NZResult, List<NZPromotion>> callback)
        {
            _LoadPromotions(type,
                delegate (NZResult<List<NZPromotion>> result) 
                { 
                    callback(result, result.content); 
                });
        }

        /// <summary>
        /// Sends an empty request. On success the promotion entry is cast to a dictionary and
        /// wrapped; otherwise the parser returns null, so callers must null-check the content.
        /// </summary>
        private static Future<NZResult<NZPromotion>> _LoadEndingPromotion(Action<NZResult<NZPromotion>> callback)
        {
            using (var logger = new Logger())
            {
                return InterfaceBroker.RequestAsync<NZPromotion>( 
                    "Valrinor://Promotion.loadEndingPromotion",
                    delegate ()
                    {
                        return new Dictionary<string, object>();
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return new NZPromotion((Dictionary<string, object>)contents["promotion"]);                            
                        else
                            return null;
                    },
                    null,
                    callback
                );
            }
        }

        public static NZResult<NZPromotion> LoadEndingPromotion()
        {     
            return _LoadEndingPromotion(null).Acquire();
        }

        public static void LoadEndingPromotion(Action<NZResult<NZPromotion>> callback)            
        {
            _LoadEndingPromotion(callback);
        }

        /// <summary>
        /// Unlike the single-argument overload, this one runs the synchronous LoadEndingPromotion
        /// through Async.RunAsync, so the request is issued inside that work delegate rather than
        /// through the Future's callback.
        /// </summary>
        public static void LoadEndingPromotion(Action<NZResult, NZPromotion> callback)
        {
            Async.RunAsync<NZPromotion>(
                delegate ()
                {
                    return LoadEndingPromotion();
                },
                callback
            );
        }

        #endregion

        #region - instance methods

        /// <summary>
        /// Sends the result of AsDictionary for this promotion under the promotion key, so the
        /// server receives the same data this object was built from.
        /// </summary>
        private Future<NZResult> _Apply(Action<NZResult> callback)
        {
            using (var logger = new Logger())
            {
                return InterfaceBroker.RequestAsync(
                    "Valrinor://Promotion.apply",
                    delegate ()
                    {
                        var dic = new Dictionary<string, object>();
                        dic.Add("promotion", AsDictionary());
                        return dic;
                    },
                    null,
                    callback
                );
            }
        }


        /// <summary>
        /// Synchronous form: no callback, and the result is taken from Acquire.
        /// </summary>
        public NZResult Apply()
        {
            return _Apply(null).Acquire();
        }

        /// <summary>
        /// The Future is discarded, and the outcome is delivered to the supplied callback.
        /// </summary>
        public void Apply(Action<NZResult> callback)
        {
            _Apply(callback);
        }


        #endregion

    }
}
