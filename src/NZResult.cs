/*
 * Holds a request outcome as a string-keyed dictionary from NZObject, with code and description as
 * typed properties over the "code" and "description" entries. NZResult<T> adds a typed "content"
 * entry. The setters are internal, so only SDK code fills results, as InterfaceBroker does from
 * raw replies. NZResultCode holds the general codes as readonly ints, and the _NZResultCode enum
 * adds request-specific codes.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;


namespace Valrinor.SDK
{
    [Serializable] public class NZResult : NZObject<string, object> {

        private static readonly string keyCode = "code";
        private static readonly string keyDescription = "description";
        public int code {
            // A result with no code entry reads as Failure (9999), so a freshly constructed
            // NZResult is not a success.
            get { return this.GetValueOrDefault(keyCode, NZResultCode.Failure); }
            internal set { this[keyCode] = value; }
        }
        public string description {
            get { return this.GetValueOrDefault<string>(keyDescription, null); }
            internal set { this[keyDescription] = value; }
        }

        /// <summary>
        /// Only 200 counts as success; every other code is treated as failure.
        /// </summary>
        public bool isSuccess {
            get {
                if (code == NZResultCode.Success) { return true; }
                return false;
            }
        }

        internal NZResult () { /* NOTHING HERE */ }
        internal NZResult (Dictionary<string, object> dic) : base (dic) { /* NOTHING HERE */ }

        /// <summary>
        /// Example: code 200 with description Success gives "code : 200 ", a CRLF, then
        /// "description : Success".
        /// </summary>
        public override string ToString () {
            return string.Format("code : {0} \r\ndescription : {1}", code.ToString(), description);
        }


        public class NZResultCode {
            public static readonly int Success = 200;
            public static readonly int BadRequest = 400;
            public static readonly int AuthFailure = 401;
            public static readonly int Forbidden = 403;
            public static readonly int NotFound = 404;
            public static readonly int NotExistData = 406;
            /// <summary>
            /// Shares 406 with NotExistData, so the code alone does not say which one applies.
            /// </summary>
            public static readonly int AlreadyUsedIDPAccount = 406;
            public static readonly int ConflictData = 409;
            public static readonly int InternalError = 500;
            public static readonly int ServiceUnavailable = 503;
            public static readonly int NetworkFailure = 1001;
            public static readonly int ServerTimeout = 2001;
            public static readonly int ServerException = 2002;
            public static readonly int ServerInvalidResponse = 2003;
            public static readonly int ServerConnectionFailed = 2004;
            public static readonly int InitializationFailed = 3000;
            public static readonly int NotInitialized = 3001;
            public static readonly int NotAuthorized = 3002;
            public static readonly int InvalidParameter = 4000;
            public static readonly int ClientException = 4001;
            public static readonly int InvalidState = 4002;
            public static readonly int IdpAuthFailure = 4010;
            public static readonly int UserCanceled = 9001;
            public static readonly int AppTerminate = 9900;
            public static readonly int Failure = 9999;
        }

        public enum _NZResultCode {
            Success = 200,
            BadRequest = 400,
            AuthFailure = 401,
            Forbidden = 403,
            NotFound = 404,
            NotExistData = 406,
            ConflictData = 409,
            InternalError = 500,
            UnderMainternance = 503,
            NetworkFailure = 1001,
            ServerTimeout = 2001,
            ServerConnectionFailed = 2004,
            InitializationFailed = 3000,
            NotInitialized = 3001,
            NotAuthorized = 3002,
            InvalidParameter = 4000,
            ClientException = 4001,
            IdpAuthFailure = 4010,
            UserCanceled = 9001,
            AppTerminate = 9900,
            Failure = 9999,


            /// <summary>
            /// Values repeat across groups here: 461 is both PlayerPunishment and CouponSoldout,
            /// and 463 is both CouponExceed and MessageBoxIdNotFound, so the request decides which
            /// meaning applies.
            /// </summary>
            PlayerPunishment = 461,
            
            PromotionNotExist = 406,


            CouponInvalid = 403,
            CouponUsed = 460,
            CouponSoldout = 461,
            CouponExpired = 462,
            CouponExceed = 463,
            CouponNotOwner = 464,
            CouponServerError = 503,

            MessageBoxIdNotFound = 463
        }
    }


    [Serializable] public sealed class NZResult<T> : NZResult {
        private static readonly string keyContent = "content";
        public T content {
            // Missing content reads as default(T), for example null for string or false for bool.
            get { return this.GetValueOrDefault(keyContent, default(T)); }
            internal set { this[keyContent] = value; }
        }

        internal NZResult () { /* NOTHING HERE */ }
        internal NZResult (Dictionary<string, object> dic) : base (dic) { /* NOTHING HERE */ }


        /// <summary>
        /// The non-detailed form copies the dictionary, removes the content entry and serializes
        /// the copy as a plain NZResult in detailed mode, so the content is left out.
        /// </summary>
        public override string AsJson (bool detailed = true) {
            if (detailed) {
                return base.AsJson(detailed);
            } else {
                var d = new Dictionary<string, object>(this.AsDictionary());
                d.Remove("content");
                return new NZResult(d).AsJson(true);
            }
        }
    }
}
