using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;



namespace Valrinor.SDK
{

    /**
     * {@ko 로컬 플레이어. 로그인한 플레이어}
     * {@en Logined player in the local device}
     *
     * @internal
     *
     * @since
     *   0.1.0-256
     **/
    [Serializable]
    public sealed class NZLocalPlayer : NZPlayer
    {
        /// <summary>
        /// This constructor leaves the player without data, unlike the dictionary constructor.
        /// </summary>
        internal NZLocalPlayer() { }
        internal NZLocalPlayer(Dictionary<string, object> dic)
			: base(dic){}

        /**
         * @internal
         * 
         * {@ko 현재 로컬 플레이어}
         *
         * @return
         *   {@ko 수행 결과와 로컬 플레이어. }
         *   {@en Result and LocalPlayer.}
         *
         **/
        public static NZLocalPlayer currentPlayer
        {
            get
            {
                // The converter reads contents["player"] for every result code. A null dictionary
                // makes the property return null.
                var dic = InterfaceBroker.Request<Dictionary<string, object>>("Valrinor://LocalPlayer.getCurrentPlayer",
                                                                              () => null,
                                                                              (code, description, contents) => {
                                                                                  return (Dictionary<string, object>)contents["player"];
                                                                              }).Acquire().content;
                
                // Each get builds a new instance, so custom properties saved through one instance
                // do not show on another.
                return dic != null ? new NZLocalPlayer(dic) : null;
            }
        }

        /**
         * {@ko 커스텀 프로퍼티 정보를 저장}
         * {@en Save custom properties.}
         *
         * @param key
         *   {@ko 커스텀 프로퍼티 정보를 저장할 키 값}
         *   {@en The key value to save the custom properties}
         *
         * @param value
         *   {@ko 저장할 커스텀 프로퍼티 정보}
         *   {@en The custom properties to save}
         *
         * @discussion
         *   {@ko 로그인 상태에서만 커스텀 프로퍼티 정보 저장이 가능}
         *   {@en Custom properties can only be stored while logged in.}
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en Result}
         *
         * @since
         *   0.9.6-57
         **/
        public NZResult SaveCustomProperty(string key, string value)
        {
            // Takes the result from the Future with Acquire() and returns it, with no callback.
            return _SaveCustomProperty(key, value, null).Acquire();
        }
        
        /**
         * {@ko 커스텀 프로퍼티 정보를 저장}
         * {@en Save custom properties.}
         *
         * @param key
         *   {@ko 커스텀 프로퍼티 정보를 저장할 키 값}
         *   {@en The key value to save the custom properties}
         *
         * @param value
         *   {@ko 저장할 커스텀 프로퍼티 정보} 
         *   {@en The custom properties to save}
         *
         * @param callback
         *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
         *   {@en Client-supplied callback method which is invoked when this method is finished.}
         *
         * @discussion
         *   {@ko 로그인 상태에서만 커스텀 프로퍼티 저장 가능}
         *   {@en Custom properties can only be stored while logged in.}
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en Result}
         *
         * @since
         *   0.9.6-57
         **/
        public void SaveCustomProperty(string key, string value, Action<NZResult> callback)
        {
            // The Future is dropped. The result arrives through callback.
            _SaveCustomProperty(key, value, callback);
        }

        /// <summary>
        /// The converter captures this, so the local customProperty update lands only on the
        /// instance the call was made on.
        /// </summary>
        Future<NZResult> _SaveCustomProperty(string key, string value, Action<NZResult> callback)
        {
			using(var logger = new Valrinor.Internal.Logger()) {
				return InterfaceBroker.RequestAsync("Valrinor://LocalPlayer.saveCustomProperty",
				                                   	() => new Dictionary<string, object> {
				                                    { "key", key },
				                                    { "value", value }
				                                    }, 
				                               	(code, description) => {
				                               		// The local value is written only after a success
				                               		// code. A failed save leaves the earlier value, and
				                               		// an existing key is overwritten.
				                               		if (code == NZResult.NZResultCode.Success)
				                               			this.customProperty[key] = value;
				                               	}, 
				                                   	callback: callback);
			}
       	}
        

        /**
         * {@ko 커스텀 프로퍼티 정보 여러개 한번에 저장}
         * {@en Save multiple custom properties at once}
         *
         * @param properties
         *   {@ko 저장할 Map<String, String> 형태의 커스텀 프로퍼티 정보}
         *   {@en Custom properties to be stored in the form of Map <String, String>}
         *   
         * @discussion
         *   {@ko 로그인 상태에서만 커스텀 프로퍼티 정보 저장이 가능}
         *   {@en Custom properties can only be stored while logged in.}
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en Result}
         *
         * @since
         *   0.9.6-57
         **/
        public NZResult SaveCustomProperties(Dictionary<string, string> properties)
        {
            // Takes the result from the Future with Acquire() and returns it, with no callback.
            return _SaveCustomProperties(properties, null).Acquire();
        }

        /**
         * {@ko 커스텀 프로퍼티 정보 여러개 한번에 저장}
         * {@en Save multiple custom properties at once}
         *
         * @param properties
         *   {@ko 저장할 Map<String, String> 형태의 커스텀 프로퍼티 정보}
         *   {@en Custom properties to be stored in the form of Map <String, String>}
         *
         * @param callback
         *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
         *   {@en Client-supplied callback method which is invoked when this method is finished.}
         *
         * @discussion
         *   {@ko 로그인 상태에서만 커스텀 프로퍼티 저장이 가능}
         *   {@en  Custom properties can only be stored while logged in.}
         *
         * @return
         *   {@ko 수행 결과}
         *   {@en Result}
         *
         * @since
         *   0.9.6-57
         **/

        public void SaveCustomProperties(Dictionary<string, string> properties, System.Action<NZResult> callback)
        {
            _SaveCustomProperties(properties, callback);
        }
		
		
        Future<NZResult> _SaveCustomProperties(Dictionary<string, string> properties, System.Action<NZResult> callback)
        {
			using(var logger = new Valrinor.Internal.Logger()) {
				// The whole dictionary is sent as one request under "properties".
				return InterfaceBroker.RequestAsync("Valrinor://LocalPlayer.saveCustomProperties",
				                                   	() => new Dictionary<string, object> {
				                                    { "properties", properties }
				                                    }, 
				                               	(code, description) => {
				                               		// On success every pair is copied into
				                               		// customProperty, overwriting keys already present.
				                               		// A failure changes nothing locally.
				                               		if (code == NZResult.NZResultCode.Success)
				                               			foreach (var item in properties)
				                               				this.customProperty[item.Key] = item.Value;
				                               	}, 
				                                   	callback: callback);
			}
        }
    }

}
