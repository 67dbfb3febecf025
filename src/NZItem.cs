using System;
using System.Collections.Generic;


namespace Valrinor.SDK
{

    /**
    * {@ko 아이템}
    * {@en Item}
    **/
    [Serializable]
    public sealed class NZItem : NZObject<string, object>
    {
        internal NZItem(Dictionary<string, object> dic) 
            : base(dic){}
    
        /**
         * {@ko 아이템의 상태.}
         * {@en The state of the item.}
         *
         * @since
         *   0.1.3-555
         **/
        public enum NZItemState
        {
            /// <summary>
            /// Registered and Sent share 0 with Unconfirmed, so comparisons cannot tell the three
            /// apart. A switch can hold only one case for value 0.
            /// </summary>
            Unconfirmed = 0,
            Confirmed = 1,
            Expired = 2,

            Registered = 0,
            Sent = 0
        }


        static readonly string keyItemId = "itemId";
        static readonly string keyItemCode = "itemCode";
        static readonly string keyQuantity = "quantity";
        /// <summary>
        /// The payload key is "expiredTime" while the property is expiryTime. The key string must
        /// follow the payload.
        /// </summary>
        static readonly string keyExpiryTime = "expiredTime";
        static readonly string keyValidateTime = "validityTime";
        static readonly string keyState = "state";


        /**
        * {@ko 아이템 아이디를 반환}
        * {@en The ID of the item}
        *
        **/
        public string itemId
        {
            get { return GetValueOrDefault(keyItemId, default(string)); }
        }

        /**
        * {@ko 아이템 코드를 반환}
        * {@en The code of the item}
        *
        **/
        public string itemCode
        {
            get { return GetValueOrDefault(keyItemCode, default(string)); }
        }

        /**
        * {@ko 아이템의 수량을 반환}
        * {@en The quantity of the item}
        *
        **/
        public int quantity
        {
            // A missing quantity reads as 0, the same as an explicit zero.
            get { return GetValueOrDefault(keyQuantity, default(int)); }
        }

        /**
        * {@ko 사용 가능한 시작시간을 반환}
        * {@en The start time of the item}
        *
        **/
        public long validateTime
        {
            get { return GetValueOrDefault(keyValidateTime, default(long)); }
        }

        // 만료시간.  
        // 내부적으로 expiredTime으로 정의되어 있으나, 사용 방식 상으로는 만료시간 
        // The end time of the item 
        public long expiryTime
        {
            get { return GetValueOrDefault(keyExpiryTime, default(long)); }
        }

        /**
        * {@ko 아이템 상태를 반환}
        * {@en The state of the item.}
        *
        **/
        public NZItemState state
        {
            // A missing state reads as Expired, so an item with no state is never treated as
            // claimable.
            get { return GetValueOrDefault(keyState, NZItemState.Expired); }
        }	
    }

}
