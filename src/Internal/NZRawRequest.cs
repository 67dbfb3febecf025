/*
 * Represents one outgoing broker request and serializes it as a JSON array, with a transaction
 * number drawn at construction so replies can be paired with it.
 */
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    class NZRawRequest
    {
        /// <summary>
        /// Shared by every request and used only under syncLock, since System.Random is not
        /// thread-safe.
        /// </summary>
        static readonly System.Random random = new System.Random();
        static readonly object syncLock = new object();

        public string scheme { get; set; }

        public int txNo { get; set; }

        public Dictionary<string, object> content { get; set; }

        public NZRawRequest()
        {
            lock (syncLock)
            {
                // Next() yields a non-negative int, from 0 to int.MaxValue - 1.
                this.txNo = random.Next();
            }
        }

        public string BuildForProtocolV1()
        {
            List<object> jsonArray = new List<object>
            {
                this.scheme,
                this.content,
            };
            return NZJson.ObjectToJson(jsonArray);
        }

        public string BuildForProtocolV2()
        {
            var jsonArray = new List<object>(3)
            {
                this.scheme,
                new Dictionary<string, object>(1)
                {
                    { "txNo", txNo },
                },
                content ?? new Dictionary<string, object>(),
            };
            return NZJson.ObjectToJson(jsonArray);
        }
    }
}
