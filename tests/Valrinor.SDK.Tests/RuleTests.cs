/*
 * Checks the layers the jobs rest on. These cover how NZJson maps JSON to CLR types and back, how
 * model constructors fall back on missing or mistyped values, and how raw replies in both
 * protocols are parsed. They also cover how handler failures become ClientException results, how
 * Future and the main-thread queue pass values between threads, and how TestEnv answers requests
 * that have no definition. The JSON, model and raw-result tests run on their own; the rest run
 * inside Sdk.Run for the broker and asyncManager it sets up.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valrinor.Base;
using Valrinor.SDK.Editor;
using Valrinor.SDK.Internal;
using Xunit;

namespace Valrinor.SDK.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void JsonReadsTheShapesTheCallersCast()
        {
            // Numbers take the smallest type that fits: -5 is an int, 5000000000 is past int range
            // and becomes a long, and 1.5 is a double. An array of objects becomes a typed
            // Dictionary array, while an empty or mixed array stays object[]. Date-like text stays
            // a string.
            var value = NZJson.JsonToObject<Dictionary<string, object>>("""
                {"small": -5, "big": 5000000000, "real": 1.5, "objects": [{"a": 1}], "empty": [], "mixed": [{"a": 1}, 2],
                 "date": "2020-01-01T00:00:00", "none": null, "flag": true}
                """);
            Assert.IsType<int>(value["small"]);
            Assert.IsType<long>(value["big"]);
            Assert.IsType<double>(value["real"]);
            Assert.Equal(1, ((Dictionary<string, object>[])value["objects"])[0]["a"]);
            Assert.IsType<object[]>(value["empty"]);
            Assert.IsType<object[]>(value["mixed"]);
            Assert.Equal("2020-01-01T00:00:00", value["date"]);
            Assert.Null(value["none"]);
            Assert.Equal(true, value["flag"]);
            // An object inside a top-level reply array is read as Dictionary<string, object>, the
            // shape that reply content is cast to.
            Assert.IsType<Dictionary<string, object>>(NZJson.JsonToObject<List<object>>("""[200, "ok", {}]""")[2]);
        }

        [Fact]
        public void JsonReadsClassesByPropertyNameAndWritesObjectsAsTheirDictionary()
        {
            var presets = NZJson.JsonToObject<Dictionary<string, string>[]>("""[{"uri": "u", "response": "[200]"}]""");
            Assert.Equal("[200]", presets[0]["response"]);
            // Reading into NZSharedData sets its static UsePush from the "usePush" key, so JSON
            // keys are matched to class members by name.
            NZJson.JsonToObject<NZSharedData>("""{"usePush": true}""");
            Assert.True(NZSharedData.UsePush);

            var player = new NZPlayer(new Dictionary<string, object> { { "playerId", "p1" } });
            // An object with AsDictionary is written as that dictionary, the long 2 is written as
            // a bare number, and null is written as null.
            Assert.Equal("""[{"playerId":"p1"},2,"x",null]""", NZJson.ObjectToJson(new List<object> { player, 2L, "x", null }));
            var result = new NZResult<NZPlayer> { code = 200, content = player };
            Assert.Equal("""{"code":200,"content":{"playerId":"p1"}}""", result.AsJson());
            // AsJson(false) leaves the content out.
            Assert.Equal("""{"code":200}""", result.AsJson(false));
        }

        [Fact]
        public void ValuesFallBackToTheirDefaults()
        {
            // Values fall back rather than failing: the upper-case "DEBUG" still maps to Debug,
            // but "prod" is not a server type and gives Beta. A missing or null debugLevel gives
            // Verbose.
            var configuration = new NZConfiguration(new Dictionary<string, object> { { "debugLevel", "DEBUG" }, { "serverType", "prod" } });
            Assert.Equal(NZConfiguration.NZDebugLevel.Debug, configuration.debugLevel);
            Assert.Equal(NZConfiguration.NZServerType.Beta, configuration.serverType);
            Assert.Equal(NZConfiguration.NZDebugLevel.Verbose, new NZConfiguration(new Dictionary<string, object>()).debugLevel);
            Assert.Equal(NZConfiguration.NZDebugLevel.Verbose, new NZConfiguration(new Dictionary<string, object> { { "debugLevel", null } }).debugLevel);
            Assert.Equal(-1, new NZPromotion(new Dictionary<string, object> { { "seq", null } }).sequence);

            // The int 17 is widened to the long beginTime, but the string "3" is not converted, so
            // sequence stays -1. A missing endTime is -1 and a missing name is null.
            var promotion = new NZPromotion(new Dictionary<string, object> { { "beginTime", 17 }, { "seq", "3" } });
            Assert.Equal(17L, promotion.beginTime);
            Assert.Equal(-1L, promotion.endTime);
            Assert.Equal(-1, promotion.sequence);
            Assert.Null(promotion.name);
            // A new NZResult starts at Failure, so a result that is never filled in does not read
            // as success.
            Assert.Equal(NZResult.NZResultCode.Failure, new NZResult().code);
        }

        [Fact]
        public void RawResultsParseBothProtocolsAndTurnBadInputIntoClientException()
        {
            // V1 is an array of code, description and content. When content is missing it gives an
            // empty dictionary.
            var v1 = NZRawResult.CreateFromProtocolV1("""[404, "NotFound", {"a": 1}]""");
            Assert.Equal((404, "NotFound", 1), (v1.code, v1.description, v1.content["a"]));
            Assert.Empty(NZRawResult.CreateFromProtocolV1("""[200, "Success"]""").content);

            var v2 = NZRawResult.CreateFromProtocolV2("""["Noti://A.b", {"txNo": 7}, {"status": 500, "desc": "Down", "content": {"a": 1}}]""");
            Assert.Equal(("Noti://A.b", 7, 500, "Down", 1), (v2.scheme, v2.txNo, v2.code, v2.description, v2.content["a"]));
            Assert.True(v2.isNotiMessage);
            Assert.False(NZRawResult.CreateFromProtocolV2("""["Valrinor://A.b", {"txNo": 1}, {"status": 200, "desc": "", "content": {}}]""").isNotiMessage);

            // Text that is not JSON, a code given as a string, content given as an array, and a V1
            // array passed to V2 all give ClientException instead of throwing.
            foreach (var bad in new[] { "not json", """["200", "Success"]""", """[200, "Success", []]""" })
                Assert.Equal(NZResult.NZResultCode.ClientException, NZRawResult.CreateFromProtocolV1(bad).code);
            Assert.Equal(NZResult.NZResultCode.ClientException, NZRawResult.CreateFromProtocolV2("""[200, "Success", {}]""").code);
        }

        [Fact]
        public void AThrowingResponseHandlerGivesClientException() => Sdk.Run(() =>
        {
            // messageCount arrives as the string "7", so reading it as an int throws. The
            // description starts with the request URI followed by CRLF.
            TestEnv.defineResponse("Valrinor://Message.loadUnreadMessageCount", """[200, "Success", {"messageCount": "7"}]""");
            var result = NZMessage.LoadUnreadMessageCount("box");
            Assert.Equal(NZResult.NZResultCode.ClientException, result.code);
            Assert.StartsWith("Valrinor://Message.loadUnreadMessageCount\r\n", result.description);

            // The callback still receives the failure, as the same object Acquire returns, for
            // handlers both with and without content.
            NZResult handled = null;
            result = InterfaceBroker.Request<int>("Valrinor://Message.loadUnreadMessageCount", () => null,
                (code, description, contents) => (int)contents["messageCount"], x => handled = x).Acquire();
            Assert.Equal(NZResult.NZResultCode.ClientException, result.code);
            Assert.Same(result, handled);
            var withoutContent = InterfaceBroker.Request("Valrinor://Application.pause", () => null,
                (code, description) => throw new InvalidOperationException("handler failed"), x => handled = x).Acquire();
            Assert.Equal(NZResult.NZResultCode.ClientException, withoutContent.code);
            Assert.Same(withoutContent, handled);
        });

        [Fact]
        public void FuturesAreFilledThroughTheMainThreadQueue() => Sdk.Run(() =>
        {
            bool ran = false;
            var future = new Future<int>();
            NZApplication.asyncManager.QueueOnMainThread(() => { ran = true; future.Produce(5); });
            // Flushing from a worker thread leaves the queued action unrun. The value 5 is still
            // available to Acquire on this thread, and a Future takes only one Produce.
            Task.Run(() => NZApplication.asyncManager.FlushQueuedActions()).Wait();
            Assert.False(ran);
            Assert.Equal(5, future.Acquire());
            Assert.Throws<InvalidOperationException>(() => future.Produce(6));

            var fromWorker = Async.RunAsync(() => NZApplication.Pause());
            Assert.Equal(200, fromWorker.Acquire().code);

            // Null is a valid produced value. A task that throws gives a null result from Acquire
            // rather than rethrowing.
            var empty = new Future<string>();
            empty.Produce(null);
            Assert.Null(empty.Acquire());
            Assert.Null(Async.RunAsync(new Func<NZResult<int>>(() => throw new InvalidOperationException("task failed"))).Acquire());

            var manager = NZApplication.asyncManager;
            // The call must not throw while asyncManager is null; the finally block puts the
            // manager back for later tests.
            NZApplication.asyncManager = null;
            try
            {
                Async.RunAsync(() => 1, (int value) => { });
            }
            finally
            {
                NZApplication.asyncManager = manager;
            }
        });

        [Fact]
        public void TestEnvAnswersUndefinedRequestsWithTheDummyResponse() => Sdk.Run(() =>
        {
            // An undefined request gets dummyResponse. restoreDefault brings back the default,
            // which answers Pause with 200.
            TestEnv.dummyResponse = """[503, "ServiceUnavailable", {}]""";
            try
            {
                Assert.Equal(503, NZApplication.Pause().code);
            }
            finally
            {
                TestEnv.restoreDefault();
            }
            Assert.Equal(200, NZApplication.Pause().code);
            // Defining the same URI twice keeps the later reply. The entry is then removed from
            // predefinedResponses directly, so Pause is undefined again after this test.
            TestEnv.defineResponse("Valrinor://Application.pause", """[401, "AuthFailure", {}]""");
            TestEnv.defineResponse("Valrinor://Application.pause", """[403, "Forbidden", {}]""");
            try
            {
                Assert.Equal(403, NZApplication.Pause().code);
            }
            finally
            {
                InterfaceBrokerDummy.predefinedResponses.Remove("Valrinor://Application.pause");
            }
        });
    }
}
