using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /**
     * {@ko 메시지}
     * {@en Message}
     **/
    public sealed class NZMessage : NZObject<string, object>
    {
        /// <summary>
        /// BuildSubitems also copies the entries of the nested "message" dictionary onto this
        /// object.
        /// </summary>
        internal NZMessage(Dictionary<string, object> dic)
            : base(dic)
        {
            BuildSubitems();
        }

        private static readonly string keyMessage = "message";

        // key
        private static readonly string keyMessageId = "messageId";
        private static readonly string keyMessageBoxId = "messageBoxId";
        private static readonly string keyMessageState = "state";
        private static readonly string keySenderId = "senderId";
        private static readonly string keyTitle = "title";
        private static readonly string keyBody = "body";
        private static readonly string keyItems = "items";
        private static readonly string keyConfirmedTime = "confirmedTime";
        private static readonly string keyExpiryTime = "expiredTime";
        private static readonly string keyResourceMap = "resourceMap";

        /// <summary>
        /// PageKeyEnd (-1) is also the nextPageKey of every response built on a failed request.
        /// </summary>
        public static readonly long PageKeyInit = long.MaxValue;
        public static readonly long PageKeyEnd = -1;
        public static readonly string SenderIdCoupon = "coupon";
        public static readonly string SenderIdPromotion = "promotion";
        public static readonly string SenderIdAdmin = "admin";
        public static readonly string SenderIdNotice = "notice";
        public static readonly string SenderIdAchievement = "achievement";
        public static readonly string SenderIdTournament = "tournament";
        
		/**
		 * {@ko 메시지 상태 정보.}
		 * {@en Message state information.}
		 **/
		[Flags]
		public enum NZMessageState
		{
			/// <summary>   읽지 않은 상태   </summary>
			Unread	= 0x01,
			/// <summary>   읽은 상태   </summary>
			Read	= 0x02,
			/// <summary>   기한 만료 상태(<see cref="NZMessage.expiryTime"/>   </summary>
			Expired	= 0x04,
			/// <summary>   삭제된 상태   </summary>
			Deleted	= 0x08,
		}
				
		/**
		 * {@ko 메시지 관련 오류 정보.}
		 * {@en Message error codes.}
		 **/
		public class NZMessageResultCode {
			/// <summary>
			/// 461 is also CouponSoldout in NZCoupon, so read this code only against message calls.
			/// </summary>
			public static readonly int MessageBoxIdNotFound	= 461;    // 메시지박스를 찾지 못함
		}
		
		/**
		 * @private
		 * 
		 * {@ko 메시지 결과 코드 내부 정의.}
		 * {@en Message error codes.}
		 **/
		public enum _NZMessageResultCode
		{
			MessageBoxIdNotFound = 461,    // 메시지박스를 찾지 못함
		}
		

        /// <summary>
        /// The constructor defaults nextPageKey to PageKeyEnd and messages to an empty list. A
        /// failed load therefore gives an end-of-list page with no messages and zero counts.
        /// </summary>
        public sealed class NZMessageResponse
        {
            internal NZMessageResponse()
            {
                nextPageKey = PageKeyEnd;
                messages = new List<NZMessage>();
            }

            public long nextPageKey { get; internal set; }

            public List<NZMessage> messages { get; private set; }

            // 서버에서 지원하는 최대 페이지 수. 지원하지 않으면 0을 반환한다.
            public int maxCount { get; internal set; }
            /**
            * {@ko 조건에 만족하는 전체 메시지 수를 반환한다.}
            * {@en Get the total number of messages satisfying the query.}
            *
            * @since
            *   0.3.2-1611
            **/

            public int totalCount { get; internal set; }
        }

        #region 메시지 목록 조회
        public static NZResult<NZMessageResponse> LoadMessages(string messageBoxId, NZMessageState states, long nextPageKey, int count)
        {
			using(var logger = new Logger()) {
				return InterfaceBroker.Request("Valrinor://Message.loadMessages",
				                                   	() => {
					                            		var properties = new List<string>();
					                            		// Each set flag is sent as its enum name. A states
					                            		// value of 0 sends an empty list.
					                            		if ((states & NZMessageState.Read) != 0)
					                            			properties.Add(NZMessageState.Read.ToString());
					                            		if ((states & NZMessageState.Unread) != 0)
					                            			properties.Add(NZMessageState.Unread.ToString());
					                            		if ((states & NZMessageState.Deleted) != 0)
					                            			properties.Add(NZMessageState.Deleted.ToString());
					                            		if ((states & NZMessageState.Expired) != 0)
					                            			properties.Add(NZMessageState.Expired.ToString());

					                            		return new Dictionary<string, object> {
						                                    { "pageKey", nextPageKey },
						                                    { "states", properties },
						                                    { "count", count },
						                                    { "messageBoxId", messageBoxId }
					                                	};
				                            		},
					                               	(code, description, contents) => {
					                               		var response = new NZMessageResponse();

					                               		if (code == NZResult.NZResultCode.Success) {
					                               			// Convert accepts any boxed numeric type the payload
					                               			// uses for these fields, such as int, long or
					                               			// double.
					                               			response.nextPageKey = Convert.ToInt64(contents["nextPageKey"]);
					                               			response.maxCount = Convert.ToInt32(contents["maxCount"]);
					                               			response.totalCount = Convert.ToInt32(contents["totalCount"]);
					                               			// The length is read through object[] so that an
					                               			// empty array is skipped. An object[] instance cast
					                               			// to Dictionary<string, object>[] would throw
					                               			// InvalidCastException.
					                               			if (((object[])contents["messages"]).Length > 0)
					                               				foreach (var message in (Dictionary<string, object>[])contents["messages"]) {
					                                				response.messages.Add(new NZMessage(message));
					                            				}
					                               		}

					                               		return response;
				                                   	}).Acquire();
			}
        }

        /// <summary>
        /// The parameters match the fields of NZMessageResponse, for callers that do not use the
        /// response object.
        /// </summary>
        public delegate void LoadMessageCallback(NZResult result, List<NZMessage> messages, long nextPageKey, int maxCount, int totalCount);

        public static NZResult LoadMessages(string messageBoxId,
                                            NZMessageState states,
                                            long offset,
                                            int count,
                                            out List<NZMessage> messages,
                                            out long nextPageKey,
                                            out int maxCount,
                                            out int totalCount)
		{
            // offset is passed on as the page key. The out values are copied from result.content.
            var result = LoadMessages(messageBoxId, states, offset, count);

            messages = result.content.messages;
            nextPageKey = result.content.nextPageKey;
            maxCount = result.content.maxCount;
            totalCount = result.content.totalCount;

            return result;
        }

        public static void LoadMessages(string messageBoxId, NZMessageState states, long offset, int count, Action<NZResult<NZMessageResponse>> callback)
		{
            Async.RunAsync(() => LoadMessages(messageBoxId, states, offset, count), callback);
        }

        public static void LoadMessages(string messageBoxId, NZMessageState states, long offset, int count, LoadMessageCallback callback)
		{
            // Unpacks result.content into the delegate's parameters. It runs for failed results
            // too, with the response defaults.
            Async.RunAsync(() => LoadMessages(messageBoxId, states, offset, count), (result) => {
                    callback(result, result.content.messages,
                             result.content.nextPageKey, result.content.maxCount, result.content.totalCount);
                });
        }
        #endregion

        #region 읽지 않은 메시지 건수 조회
		public static NZResult<int> LoadUnreadMessageCount(string messageBoxId)
        {
			using(var logger = new Logger()) {
				return InterfaceBroker.Request("Valrinor://Message.loadUnreadMessageCount",
				                                   	() => new Dictionary<string, object> {
				                                    	{ "messageBoxId", messageBoxId }
				                                   	},
				                               	(code, description, contents) => {
				                               		// The unboxing cast needs messageCount to be boxed
				                               		// exactly as int. A long or double would throw
				                               		// InvalidCastException.
				                               		if (code == NZResult.NZResultCode.Success)
				                               			return (int)contents["messageCount"];
				                               		// A failure also yields 0, so check the result code
				                               		// before reading 0 as an empty box.
				                               		return 0;
				                            	}).Acquire();
			}
        }

        public static NZResult LoadUnreadMessageCount(string messageBoxId, out int messageCount)
        {
            var result = LoadUnreadMessageCount(messageBoxId);

            messageCount = result.content;

            return result;
        }

        /**
        * {@ko 읽지 않은 메시지 건수를 조회한다.}
        * {@en Retrieve the number of messages unread}
        *
        * @param messageBoxId
        *   {@ko 메시지 박스 아이디}
        *   {@en Message box  ID}
        *
        * @param callback
        *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러. 읽지 않은 메시지를 반환한다.}
        *   {@en Client-supplied callback method which is invoked when this method is finished. The number of unread message is given.}
        *
        * @since
        *   0.3.1-1572
        **/
        public static void LoadUnreadMessageCount(string messageBoxId, Action<NZResult<int>> callback)
        {
            // Both async overloads wrap the blocking call. They differ only in callback shape.
            Async.RunAsync(() => LoadUnreadMessageCount(messageBoxId), callback);
        }

        /**
        * {@ko 읽지 않은 메시지 건수를 조회.}
        * {@en Retrieve the number of messages unread}
        *
        * @param messageBoxId
        *   {@ko 메시지 박스 아이디}
        *   {@en Message box  ID}
        *
        * @param callback
        *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러. 수행 결과와 읽지 않은 메시지를 반환한다.}
        *   {@en Client-supplied callback method which is invoked when this method is finished. The result and the number of unread message is given.}
        *
        * @since
        *   0.3.1-1572
        **/
        public static void LoadUnreadMessageCount(string messageBoxId, Action<NZResult, int> callback)
        {
            Async.RunAsync(() => LoadUnreadMessageCount(messageBoxId), callback);
        }
        #endregion

        private void BuildSubitems()
        {
            // items is built from the top-level "items" before the merge below. A nested "items"
            // entry replaces the stored value but not this list.
            items = new List<NZItem>();
            Dictionary<string, object>[] itemsArr = GetValueOrDefault(keyItems, new Dictionary<string, object>[] { });
            foreach (Dictionary<string, object> elm in itemsArr)
            {
                items.Add(new NZItem(elm));
            }

            // 메시지 컨텐츠
            Dictionary<string, object> message = GetValueOrDefault(keyMessage, new Dictionary<string, object>());
            // The merge runs after items is built. For keys found in both places, the nested value
            // wins.
            foreach (KeyValuePair<string, object> kv in message)
            {
                this[kv.Key] = kv.Value;
            }
        }

        #region 메시지 읽음 처리
        /**
        * {@ko 메시지를 읽은 상태로 변경.}
        * {@en Change the state of the messages to read.}
        *
        * @param messages
        *   {@ko 메시지의 목록}
        *   {@en The list of the messages}
        *
        *
        * @return
        *   {@ko 수행 결과}
        *   {@en The result}
        * 
        * @since
        *   0.3.1-1572
        **/
		public static NZResult MarkAsReadMessages(List<NZMessage> messages)
		{
			using(var logger = new Logger()) {
				return InterfaceBroker.Request("Valrinor://Message.markAsReadMessages",
				                                   	() => {
							                            // messages must not be null, because foreach over
							                            // null throws. An empty list sends an empty
							                            // "messages" array.
							                            var serializeObject = new List<Dictionary<string, object>>();
							                                foreach (var message in messages)
							                                   serializeObject.Add(message.AsDictionary());
							                            
							                            return new Dictionary<string, object> {
							                                	{ "messages", serializeObject },
						                                	};
				                            		},
					                               	(code, description) => {
					                               		// The caller's NZMessage objects are changed in
					                               		// place, and only on success. The state is stored as
					                               		// the enum name string, the same form the state
					                               		// getter reads.
					                               		if (code == NZResult.NZResultCode.Success) {
					                               			foreach (var message in messages)
					                               				message[keyMessageState] = NZMessageState.Read.ToString();
					                               		}
				                                   	}).Acquire();
			}
		}

        /**
        * {@ko 메시지를 읽은 상태로 변경.}
        * {@en Change the state of the messages to read.}
        *
        * @param messages
        *   {@ko 메시지의 목록}
        *   {@en The list of the messages}
         *
        * @param callback
        *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
        *   {@en Client-supplied callback method which is invoked when this method is finished.}
        *
        * @return
        *   {@ko 수행 결과}
        *   {@en The result}
        * 
        * @since
        *   0.3.1-1572
        **/
        public static void MarkAsReadMessages(List<NZMessage> messages, Action<NZResult> callback)
		{
            // Wraps the blocking call. The callback gets the same result, and the messages are
            // already updated on success.
            Async.RunAsync(() => MarkAsReadMessages(messages), callback);
        }
        #endregion


        #region 메시지 삭제
        /**
         * {@ko 메시지 삭제}
         * {@en Delete the messages.}
         *
         * @param messages
         *   {@ko 메시지의 목록}
         *   {@en The list of the messages}
         *
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en The result}
         * 
         * @since
         *   0.3.2-1611
         **/
        public static NZResult DeleteMessages(List<NZMessage> messages)
		{
			using(var logger = new Logger()) {
				return InterfaceBroker.Request("Valrinor://Message.deleteMessages",
				                                   	() => {
				                            			// Same serialisation as MarkAsReadMessages: each
				                            			// message's full dictionary is sent.
				                            			var serializeObject = new List<Dictionary<string, object>>();
				                                		foreach (var message in messages)
				                                   			serializeObject.Add(message.AsDictionary());
				                            
					                            		return new Dictionary<string, object> {
					                                		{ "messages", serializeObject },
				                                    	};
				                            		},
				                               	(code, description) => {
				                            		// On success only, the caller's objects are marked
				                            		// Deleted in place. They are not removed from any
				                            		// list the caller holds.
				                            		if (code == NZResult.NZResultCode.Success) {
				                            			foreach (var message in messages)
				                            				message[keyMessageState] = NZMessageState.Deleted.ToString();
				                            		}
				                                   	}).Acquire();
			}
        }


        /**
         * {@ko 메시지 삭제}
         * {@en Delete the messages.}
         *
         * @param messages
         *   {@ko 메시지의 목록}
         *   {@en The list of the messages}
         *
         * @param callback
         *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
         *   {@en Client-supplied callback method which is invoked when this method is finished.}
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en The result}
         * 
         * @since
         *   0.3.2-1611
         **/
        public static void DeleteMessages(List<NZMessage> messages, Action<NZResult> callback)
		{
            // Wraps the blocking call through Async.RunAsync.
            Async.RunAsync(() => DeleteMessages(messages), callback);
        }
        #endregion

        public string messageId
        {
            get { return GetValueOrDefault(keyMessageId, default(string)); }
        }

        /**
        * {@ko 메시지 박스 아이디를 반환}
        * {@en The message box ID}
        *
        **/
        public string messageBoxId
        {
            get { return GetValueOrDefault(keyMessageBoxId, default(string)); }
        }

        /**
        * {@ko 메시지 상태를 반환}
        * {@en The state of the message}
        *
        **/
        public NZMessageState state
        {
            // A missing state reads as Expired.
            get { return GetValueOrDefault(keyMessageState, NZMessageState.Expired); }
        }

        /**
        * {@ko 메시지를 보낸 타입을 반환}
        * {@en The sender ID}
        *
        **/
        public string senderId
        {
            get { return GetValueOrDefault(keySenderId, default(string)); }
        }

        /**
        * {@ko 메시지 제목을 반환}
        * {@en The title the message}
        *
        **/
        public string title
        {
            get { return GetValueOrDefault(keyTitle, default(string)); }
        }

        /**
        * {@ko 메시지 내용을 반환}
        * {@en The body of the message}
        *
        **/
        public string body
        {
            get { return GetValueOrDefault(keyBody, default(string)); }
        }

        /**
        * {@ko 메시지 아이템의 목록을 반환}
        * {@en The list of the attached items}
        *
        **/
        public List<NZItem> items { get; private set; }

        /**
        * {@ko 메시지를 읽은 시간을 반환}
        * {@en The read time of the message}
        *
        **/
        public long readTime
        {
            // Read time comes from the "confirmedTime" key, and is 0 when absent.
            get { return GetValueOrDefault(keyConfirmedTime, default(long)); }
        }

        /**
        * {@ko 메시지의 만료 시간을 반환}
        * {@en The expiry time of the message.}
        *
        **/
        public long expiryTime
        {
            get { return GetValueOrDefault(keyExpiryTime, default(long)); }
        }

        /**
        * {@ko 메시지에 포함된 상품 리소스의 목록을 반환자.}
        * {@en The list of resources in the message}
        *
        * @since
        *   1.7.2
        **/
        public Dictionary<string, object> resourceMap
        {
            // Returns null, not an empty map, when the message has no resource map.
            get { return GetValueOrDefault(keyResourceMap, default(Dictionary<string, object>)); }
        }

    }
}
