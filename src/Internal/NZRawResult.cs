/*
 * Holds a parsed reply or notification from the native side. The V1 and V2 factories parse JSON
 * arrays of different shapes. Any exception while parsing is replaced by CreateFromException's
 * result, which carries the ClientException code and the exception message instead of throwing, so
 * callers of the factories always receive a result object. CreateFromRawData builds one directly
 * from given values.
 */
using UnityEngine;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    class NZRawResult
    {
        public enum ProtocolVersion
        {
            V1,
            V2,
        }

        /// <summary>
        /// Private, so instances come only from the static factories.
        /// </summary>
        private NZRawResult(ProtocolVersion protocolVersion)
        {
            this.protocolVersion = protocolVersion;
        }

        /// <summary>
        /// The unparsed JSON, kept by the two JSON factories; results built from exceptions or raw
        /// data leave it null.
        /// </summary>
        public string rawstring { get; private set; }

        public int txNo { get; private set; }

        public int code { get; private set; }

        public string scheme { get; private set; }

        public string description { get; private set; }

        public Dictionary<string, object> content { get; private set; }

        public ProtocolVersion protocolVersion { get; private set; }

        public bool isNotiMessage
        {
            // Throws when scheme is null, which holds for results from V1, exceptions and raw
            // data, since only CreateFromProtocolV2 sets scheme.
            get { return scheme.StartsWith("Noti://"); }
        }

        /// <summary>
        /// Expects [code, description] or [code, description, content]; with two elements content
        /// becomes an empty map rather than null. scheme and txNo are not set.
        /// </summary>
        public static NZRawResult CreateFromProtocolV1(string json)
        {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV1 : " + json);
            NZRawResult result = new NZRawResult(ProtocolVersion.V1);
            result.rawstring = json;
            try
            {
                var jsonArray = NZJson.JsonToObject<List<object>>(json);
                result.code = (int)jsonArray[0];
                result.description = (string)jsonArray[1];
                if (jsonArray.Count >= 3)
                {
                    result.content = (Dictionary<string, object>)jsonArray[2];
                }
                else
                {
                    // 예외: contents 가 없고 requestCode 가 존재
                    result.content = new Dictionary<string, object>();
                }
            }
            catch (System.Exception e)
            {
                result = NZRawResult.CreateFromException(e);
            }
            return result;
        }

        /// <summary>
        /// Expects [scheme, {"txNo": n}, {"status": code, "desc": text, "content": {...}}]. A
        /// missing key, a short array or a failing cast anywhere discards the partly filled result
        /// in favour of CreateFromException's.
        /// </summary>
        public static NZRawResult CreateFromProtocolV2(string json)
        {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV2 : " + json);
            NZRawResult result = new NZRawResult(ProtocolVersion.V2);
            result.rawstring = json;
            try
            {
                var jsonArray = NZJson.JsonToObject<List<object>>(json);
                var jsonSpec = (Dictionary<string, object>)jsonArray[1];
                var jsonBody = (Dictionary<string, object>)jsonArray[2];
                result.code = (int)jsonBody["status"];
                result.description = (string)jsonBody["desc"];
                result.content = (Dictionary<string, object>)jsonBody["content"];
                result.txNo = (int)jsonSpec["txNo"];
                result.scheme = (string)jsonArray[0];
            }
            catch (System.Exception e)
            {
                result = NZRawResult.CreateFromException(e);
            }
            return result;
        }

        /// <summary>
        /// Marked V1 whatever protocol was being parsed, with content, scheme and rawstring left
        /// null and txNo 0; the exception is also logged through Unity's Debug.LogException.
        /// </summary>
        public static NZRawResult CreateFromException(System.Exception e)
        {
            NZRawResult result = new NZRawResult(ProtocolVersion.V1);
            result.code = NZResult.NZResultCode.ClientException;
            result.description = e.Message;

            Debug.LogException(e);
            return result;
        }

        /// <summary>
        /// Builds a V1 result from the given values without parsing or logging; scheme and txNo
        /// stay unset.
        /// </summary>
        public static NZRawResult CreateFromRawData(
                int code,
                string description,
                Dictionary<string, object> content)
        {
            return new NZRawResult(ProtocolVersion.V1)
            {
                code = code,
                description = description,
                content = content
            };
        }
    }
}
