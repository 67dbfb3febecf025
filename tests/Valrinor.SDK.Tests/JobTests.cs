/*
 * Runs the SDK jobs end to end inside Sdk.Run. Each test first defines the reply the broker gives
 * for a request URI. It then calls the job in its blocking, out-parameter and callback forms, and
 * checks both the parsed result and the arguments recorded by Sdk.Sent. A later definition for the
 * same URI takes the place of the earlier one, so tests redefine a URI partway through to switch
 * to failure codes and see how results and cached objects react. Sdk.Await turns a callback form
 * into a returned value, and Sdk.Until polls for effects that come back without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valrinor.Base;
using Valrinor.SDK.Editor;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Mock;
using Xunit;
using static Valrinor.SDK.NZMessage;
using Object = UnityEngine.Object;

#pragma warning disable CS0612, CS0618 // the obsolete forms are part of the jobs

namespace Valrinor.SDK.Tests
{
    /// <summary>
    /// One test a job the SDK offers, on the SDK as Sdk starts it: the simulation broker,
    /// answering what TestEnv defines.
    /// </summary>
    public class JobTests
    {
        static void Define(string uri, string response)
        {
            TestEnv.defineResponse("Valrinor://" + uri, response);
        }

        [Fact]
        public void StartLoadsSettingsAndPresetsAndAnswers() => Sdk.Run(() =>
        {
            // These start-up checks come first: logging at errors only, the dummy broker chosen,
            // and the SDK version string. Every later check in this class depends on that broker
            // answering from TestEnv.
            Assert.Equal(NZDebug.LogLevel.ERROR, NZDebug.logLevel);
            Assert.IsType<InterfaceBrokerDummy>(Sdk.chosenBroker);
            Assert.Equal("2.8.0", NZApplication.sdkVersion);

            // One defined reply serves all three Start forms. The out form, the single-result
            // callback and the two-argument callback (whose Item2 carries the flag) must each read
            // isAuthorized from the same content.
            Define("Application.start", """[200, "Success", {"isAuthorized": true}]""");
            Assert.Equal(200, NZApplication.Start(out bool isAuthorized).code);
            Assert.True(isAuthorized);
            Assert.True(Sdk.Await<NZResult<bool>>(done => NZApplication.Start(done)).content);
            Assert.True(Sdk.Await<NZResult, bool>(done => NZApplication.Start(done)).Item2);

            // configuration is a property that asks the broker, so its reply must be defined
            // before the read. Its strings map to enum members: "error" becomes Error and "Live"
            // becomes Live.
            Define("Application.getConfiguration", """[200, "Success", {"configuration": {"appId": "game", "debugLevel": "error", "serverType": "Live", "useGameFramework": true}}]""");
            var configuration = NZApplication.configuration;
            Assert.Equal("game", configuration.appId);
            Assert.Equal(NZConfiguration.NZDebugLevel.Error, configuration.debugLevel);
            Assert.Equal(NZConfiguration.NZServerType.Live, configuration.serverType);
            Assert.True(configuration.useGameFramework);

            Define("Application.resume", """[200, "Resumed", {}]""");
            Assert.Equal("Resumed", NZApplication.Resume().description);
            Assert.Equal("Resumed", Sdk.Await<NZResult>(done => NZApplication.Resume(done)).description);
            // Assert.Same shows that the value sent under "account" is the very dictionary that
            // AsDictionary returns for this account.
            var account = new NZIdpAccount(new Dictionary<string, object> { { "idpCode", "guest" } });
            Assert.Equal(200, NZApplication.Resume(account).code);
            Assert.Same(account.AsDictionary(), Sdk.Sent("Valrinor://Application.resume")["account"]);
            Assert.Equal(200, Sdk.Await<NZResult>(done => NZApplication.Resume(account, done)).code);
            // Pause has no reply defined in this test, so its 200 comes from the answer TestEnv
            // gives to requests that have no definition.
            Assert.Equal(200, NZApplication.Pause().code);
            Assert.Equal(200, Sdk.Await<NZResult>(done => NZApplication.Pause(done)).code);
        });

        [Fact]
        public void SignInAndOut() => Sdk.Run(() =>
        {
            // The reply uses the wire keys userId and accessToken, while the account exposes them
            // as idpUserId and idpAccessToken. The two parallel arrays check that mapping position
            // by position.
            Define("Auth.getIdpAccount", """[200, "Success", {"idpAccount": {"idpCode": "google", "userId": "u1", "accessToken": "t1", "uuid": "d1", "serviceUserId": "s1", "sdkVer": "2.8.0", "clientId": "c1"}}]""");
            var account = NZAuth.idpAccount;
            Assert.Equal(new[] { "google", "u1", "t1", "d1", "s1", "2.8.0", "c1" },
                new[] { account.idpCode, account.idpUserId, account.idpAccessToken, account.uuid, account.serviceUserId, account.sdkVer, account.clientId });
            // NZAuth.account is answered from the same defined idpAccount reply, so it carries the
            // same user id.
            Assert.Equal("u1", NZAuth.account.idpUserId);

            Assert.Equal(200, NZAuth.Authorize(account).code);
            // Authorize turns the account back into wire keys: the sent dictionary is read with
            // userId and accessToken, not with the property names. Every value read from the reply
            // must survive the round trip into the request.
            var sent = (Dictionary<string, object>)Sdk.Sent("Valrinor://Auth.authorize")["account"];
            Assert.Equal(new object[] { "google", "u1", "t1", "d1", "s1", "2.8.0", "c1" },
                new[] { "idpCode", "userId", "accessToken", "uuid", "serviceUserId", "sdkVer", "clientId" }.Select(key => sent[key]));

            // Each failure code is defined just before its call, and the code passes through to
            // the caller unchanged (401, 409, 3002, 403). Unauthorize has no defined reply and so
            // gets 200.
            Define("Auth.login", """[401, "AuthFailure", {}]""");
            Assert.Equal(401, NZAuth.Login("guest").code);
            Assert.Equal("guest", Sdk.Sent("Valrinor://Auth.login")["idpCode"]);
            Define("Auth.connect", """[409, "ConflictData", {}]""");
            Assert.Equal(409, NZAuth.Connect("google").code);
            Define("Auth.logout", """[3002, "NotAuthorized", {}]""");
            Assert.Equal(3002, NZAuth.Logout().code);
            Define("Auth.unregister", """[403, "Forbidden", {}]""");
            Assert.Equal(403, NZAuth.Unregister().code);
            Assert.Equal(200, NZAuth.Unauthorize().code);
            // The callback forms are checked against the same replies, which are still defined.
            // Each expected code is paired with a call that takes the completion action Sdk.Await
            // supplies.
            foreach (var (code, call) in new (int, Action<Action<NZResult>>)[] {
                (401, done => NZAuth.Login("guest", done)), (409, done => NZAuth.Connect("google", done)), (200, done => NZAuth.Authorize(account, done)),
                (200, done => NZAuth.Unauthorize(done)), (3002, done => NZAuth.Logout(done)), (403, done => NZAuth.Unregister(done)) })
            {
                Assert.Equal(code, Sdk.Await(call).code);
            }

            Define("Auth.isAuthorized", """[200, "Success", {"isAuthorized": true}]""");
            Assert.True(NZAuth.isAuthorized);
            // One reply carries both tokens. valrinorAccessToken and accessToken read different
            // keys of it, so neither property falls back to the other's key.
            Define("Auth.getValrinorAccessToken", """[200, "Success", {"valrinorAccessToken": "v-token", "accessToken": "old-token"}]""");
            Assert.Equal("v-token", NZAuth.valrinorAccessToken);
            Assert.Equal("old-token", NZAuth.accessToken);

            // A success reply with no idpAccount key gives a null account, not an empty one.
            Define("Auth.getIdpAccount", """[200, "Success", {}]""");
            Assert.Null(NZAuth.idpAccount);
        });

        [Fact]
        public void LocalPlayerSavesCustomPropertiesOnSuccessOnly() => Sdk.Run(() =>
        {
            // currentPlayer is read once and kept in player, so later saves can be checked against
            // the cached properties of that same object.
            Define("LocalPlayer.getCurrentPlayer", """[200, "Success", {"player": {"playerId": "p1", "customProperty": {"level": "3"}}}]""");
            var player = NZLocalPlayer.currentPlayer;
            Assert.Equal("p1", player.playerId);
            Assert.Equal("3", player.GetCustomProperty("level"));
            // A key the player does not have gives null rather than an exception.
            Assert.Null(player.GetCustomProperty("rank"));

            // A failed save (500) must leave the cached value at "3". Only a 200 reply writes the
            // new value into the player object.
            Define("LocalPlayer.saveCustomProperty", """[500, "InternalError", {}]""");
            Assert.Equal(500, player.SaveCustomProperty("level", "4").code);
            Assert.Equal("3", player.GetCustomProperty("level"));

            Define("LocalPlayer.saveCustomProperty", """[200, "Success", {}]""");
            Assert.Equal(200, player.SaveCustomProperty("level", "4").code);
            Assert.Equal("4", player.GetCustomProperty("level"));
            // The callback form updates the cache as well, and a key that was absent before
            // ("rank") is added on success.
            Sdk.Await<NZResult>(done => player.SaveCustomProperty("rank", "gold", done));
            Assert.Equal("gold", player.GetCustomProperty("rank"));

            // The batch saves add to the cache rather than replacing it: keys from both calls,
            // plus the earlier ones, are all readable afterwards.
            Assert.Equal(200, player.SaveCustomProperties(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }).code);
            Sdk.Await<NZResult>(done => player.SaveCustomProperties(new Dictionary<string, string> { { "c", "3" } }, done));
            Assert.Equal(new[] { "1", "2", "3" }, new[] { "a", "b", "c" }.Select(player.GetCustomProperty));
            // Reading currentPlayer again builds a player from the reply that is still defined, so
            // it shows "3", not the "4" saved on the earlier object.
            Assert.Equal("3", NZLocalPlayer.currentPlayer.GetCustomProperty("level"));
        });

        [Fact]
        public void LookPlayersUp() => Sdk.Run(() =>
        {
            // The same list instance is passed to every call, so Assert.Same below can check that
            // the request holds it as given.
            var ids = new List<string> { "p1", "p2" };
            Define("Player.loadPlayers", """[200, "Success", {"players": [{"playerId": "p1"}, {"playerId": "p2"}]}]""");
            Assert.Equal(ids, NZPlayer.LoadPlayers(ids).content.Select(x => x.playerId));
            Assert.Same(ids, Sdk.Sent("Valrinor://Player.loadPlayers")["playerIds"]);
            NZPlayer.LoadPlayers(ids, out List<NZPlayer> players);
            Assert.Equal(2, players.Count);
            Assert.Equal(2, Sdk.Await<NZResult<List<NZPlayer>>>(done => NZPlayer.LoadPlayers(ids, done)).content.Count);
            Assert.Equal(2, Sdk.Await<NZResult, List<NZPlayer>>(done => NZPlayer.LoadPlayers(ids, done)).Item2.Count);

            // This reply is an object keyed by IdP id, and it is parsed into a dictionary from IdP
            // id to player.
            Define("Player.loadPlayersWithIdpIds", """[200, "Success", {"players": {"g1": {"playerId": "p1"}}}]""");
            Assert.Equal("p1", NZPlayer.LoadPlayersWithIdpIds(new List<string> { "g1" }).content["g1"].playerId);
            NZPlayer.LoadPlayersWithIdpIds(new List<string> { "g1" }, out Dictionary<string, NZPlayer> byIdpId);
            Assert.Equal("p1", byIdpId["g1"].playerId);
            // The callback forms pass ids rather than "g1" and still get one entry, because the
            // content comes from the defined reply and not from the ids sent.
            Assert.Single(Sdk.Await<NZResult<Dictionary<string, NZPlayer>>>(done => NZPlayer.LoadPlayersWithIdpIds(ids, done)).content);
            Assert.Single(Sdk.Await<NZResult, Dictionary<string, NZPlayer>>(done => NZPlayer.LoadPlayersWithIdpIds(ids, done)).Item2);

            // On 404 both lookups give empty collections, not null, so a caller can iterate them
            // without a null check.
            Define("Player.loadPlayers", """[404, "NotFound", {}]""");
            Define("Player.loadPlayersWithIdpIds", """[404, "NotFound", {}]""");
            Assert.Empty(NZPlayer.LoadPlayers(ids).content);
            Assert.Empty(NZPlayer.LoadPlayersWithIdpIds(ids).content);
        });

        [Fact]
        public void Mailbox() => Sdk.Run(() =>
        {
            // nextPageKey is above 2^53, where a double can no longer hold every integer, and the
            // asserts expect it exact as a long. The second message's state is the lower-case
            // "read", which must still map to Read.
            Define("Message.loadMessages", """
                [200, "Success", {"nextPageKey": 9007199254740993, "maxCount": 50, "totalCount": 2, "messages": [
                  {"messageId": "m1", "state": "Unread", "expiredTime": 1800000000000, "items": [{"itemId": "i1", "quantity": 3, "state": "Confirmed"}], "message": {"title": "Hello", "body": "Gift"}},
                  {"messageId": "m2", "state": "read"}]}]
                """);
            // The states are passed as a flag combination and sent as a list of names. The request
            // is expected to hold them in the order Read, Unread.
            var response = LoadMessages("box", NZMessageState.Unread | NZMessageState.Read, PageKeyInit, 20).content;
            var request = Sdk.Sent("Valrinor://Message.loadMessages");
            Assert.Equal(new List<string> { "Read", "Unread" }, request["states"]);
            Assert.Equal(PageKeyInit, request["pageKey"]);
            Assert.Equal((9007199254740993, 50, 2), (response.nextPageKey, response.maxCount, response.totalCount));
            var first = response.messages[0];
            // expiredTime on the wire is read as expiryTime, and the title and body come from the
            // nested message object.
            Assert.Equal(("m1", NZMessageState.Unread, "Hello", "Gift", 1800000000000), (first.messageId, first.state, first.title, first.body, first.expiryTime));
            Assert.Equal(("i1", 3, NZItem.NZItemState.Confirmed), (first.items[0].itemId, first.items[0].quantity, first.items[0].state));
            Assert.Equal(NZMessageState.Read, response.messages[1].state);

            // This out form fills messages, and the mark and delete checks below work on that
            // list.
            LoadMessages("box", NZMessageState.Unread, PageKeyInit, 20, out List<NZMessage> messages, out long nextPageKey, out int maxCount, out int totalCount);
            Assert.Equal((2, 9007199254740993, 50, 2), (messages.Count, nextPageKey, maxCount, totalCount));
            Assert.Equal(2, Sdk.Await<NZResult<NZMessageResponse>>(done => LoadMessages("box", NZMessageState.Unread, PageKeyInit, 20, done)).content.messages.Count);
            // This callback hands over its values without a result object, so nothing can be
            // awaited. delivered starts at 0 as the not-yet-called mark, and Sdk.Until polls until
            // next has been stored.
            long delivered = 0;
            LoadMessages("box", NZMessageState.Unread, PageKeyInit, 20, (LoadMessageCallback)((result, list, next, max, total) => delivered = next));
            Sdk.Until(() => delivered != 0);
            Assert.Equal(9007199254740993, delivered);

            Define("Message.loadUnreadMessageCount", """[200, "Success", {"messageCount": 7}]""");
            Assert.Equal(7, LoadUnreadMessageCount("box").content);
            LoadUnreadMessageCount("box", out int unread);
            Assert.Equal(7, unread);
            Assert.Equal(7, Sdk.Await<NZResult<int>>(done => LoadUnreadMessageCount("box", done)).content);
            Assert.Equal(7, Sdk.Await<NZResult, int>(done => LoadUnreadMessageCount("box", done)).Item2);

            // Marking as read changes the state of the passed message object itself. There is no
            // defined reply for it, so it succeeds with the default 200.
            Assert.Equal(200, MarkAsReadMessages(new List<NZMessage> { first }).code);
            Assert.Equal(NZMessageState.Read, first.state);
            // The failed delete (461) leaves messages[0] Unread. After the 200 delete it is
            // Deleted, and the mark-as-read after that moves it to Read.
            Define("Message.deleteMessages", """[461, "MessageBoxIdNotFound", {}]""");
            Assert.Equal(461, Sdk.Await<NZResult>(done => DeleteMessages(messages, done)).code);
            Assert.Equal(NZMessageState.Unread, messages[0].state);
            Define("Message.deleteMessages", """[200, "Success", {}]""");
            Assert.Equal(200, DeleteMessages(messages).code);
            Assert.Equal(NZMessageState.Deleted, messages[0].state);
            Assert.Equal(200, Sdk.Await<NZResult>(done => MarkAsReadMessages(messages, done)).code);
            Assert.Equal(NZMessageState.Read, messages[0].state);
        });

        [Fact]
        public void Coupons() => Sdk.Run(() =>
        {
            // The same 460 reply is checked once against the coupon result code enum and once as
            // the plain number from the callback form. The code is sent under couponCode.
            Define("Coupon.useCoupon", """[460, "CouponUsed", {}]""");
            Assert.Equal(NZCoupon.NZCouponResultCode.CouponUsed, NZCoupon.UseCoupon("CODE-1").code);
            Assert.Equal("CODE-1", Sdk.Sent("Valrinor://Coupon.useCoupon")["couponCode"]);
            Assert.Equal(460, Sdk.Await<NZResult>(done => NZCoupon.UseCoupon("CODE-1", done)).code);
            // A user cancel comes back as 9001, the code the popup reply carries.
            Define("Coupon.showCouponPopup", """[9001, "UserCanceled", {}]""");
            Assert.Equal(9001, Sdk.Await<NZResult>(done => NZCoupon.ShowCouponPopup(done)).code);
        });

        [Fact]
        public void Promotions() => Sdk.Run(() =>
        {
            // The wire key seq is read as sequence, and applyType "click" maps to Click. Times
            // stay as millisecond longs.
            Define("Promotion.loadPromotions", """[200, "Success", {"promotions": [{"seq": 3, "name": "Sale", "beginTime": 1700000000000, "endTime": 1800000000000, "linkUrl": "game://sale", "portraitImageUrl": "p.png", "landscapeImageUrl": "l.png", "applyType": "click"}]}]""");
            var promotion = NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Ending).content.Single();
            // The promotion type is sent by its enum name, "Ending".
            Assert.Equal("Ending", Sdk.Sent("Valrinor://Promotion.loadPromotions")["promotionType"]);
            Assert.Equal((3, "Sale", 1700000000000, 1800000000000, "game://sale", "p.png", "l.png", NZPromotion.NZPromotionApplyType.Click),
                (promotion.sequence, promotion.name, promotion.beginTime, promotion.endTime, promotion.linkUrl, promotion.portraitImageUrl, promotion.landscapeImageUrl, promotion.applyType));
            // Requests for Starting and Hidden get whatever reply is defined for loadPromotions;
            // the type sent does not pick the reply.
            Assert.Single(Sdk.Await<NZResult<List<NZPromotion>>>(done => NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Starting, done)).content);
            Assert.Single(Sdk.Await<NZResult, List<NZPromotion>>(done => NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Starting, done)).Item2);
            Define("Promotion.loadPromotions", """[200, "Success", {"promotions": []}]""");
            Assert.Empty(NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Hidden).content);

            Define("Promotion.loadEndingPromotion", """[200, "Success", {"promotion": {"seq": 5}}]""");
            Assert.Equal(5, NZPromotion.LoadEndingPromotion().content.sequence);
            Assert.Equal(5, Sdk.Await<NZResult<NZPromotion>>(done => NZPromotion.LoadEndingPromotion(done)).content.sequence);
            Assert.Equal(5, Sdk.Await<NZResult, NZPromotion>(done => NZPromotion.LoadEndingPromotion(done)).Item2.sequence);
            // On 406 the single-promotion load gives null content rather than an empty promotion.
            Define("Promotion.loadEndingPromotion", """[406, "PromotionNotExist", {}]""");
            Assert.Null(NZPromotion.LoadEndingPromotion().content);

            // Apply has no defined reply and gets the default 200. The request carries the
            // promotion's own dictionary as the same instance.
            Assert.Equal(200, promotion.Apply().code);
            Assert.Same(promotion.AsDictionary(), Sdk.Sent("Valrinor://Promotion.apply")["promotion"]);
            Assert.Equal(200, Sdk.Await<NZResult>(done => promotion.Apply(done)).code);
        });

        [Fact]
        public void PromotionPopupsGiveTheDeepLinkOnSuccess() => Sdk.Run(() =>
        {
            // On success the reply's deepLinkUrl becomes the content. The NZResult-only callback
            // form makes the same call and sees only the code.
            Define("PromotionUI.showStartingPromotionPopups", """[200, "Success", {"deepLinkUrl": "game://shop"}]""");
            Assert.Equal("game://shop", Sdk.Await<NZResult<string>>(done => NZPromotionUI.ShowStartingPromotionPopups(done)).content);
            Assert.Equal(200, Sdk.Await<NZResult>(done => NZPromotionUI.ShowStartingPromotionPopups(done)).code);
            // The form without a callback returns nothing to check, so the test only reads the
            // recorded request.
            NZPromotionUI.ShowStartingPromotionPopups();
            Sdk.Sent("Valrinor://PromotionUI.showStartingPromotionPopups");

            // The request URI is the singular showEndingPromotionPopup, and both
            // ShowEndingPromotionPopups and ShowEndingPromotionPopup use it.
            Define("PromotionUI.showEndingPromotionPopup", """[200, "Success", {"deepLinkUrl": "game://event"}]""");
            Assert.Equal("game://event", Sdk.Await<NZResult<string>>(done => NZPromotionUI.ShowEndingPromotionPopups(done)).content);
            // With 9001 the deep link in the reply is dropped and the content is null; the link is
            // passed on only with success.
            Define("PromotionUI.showEndingPromotionPopup", """[9001, "UserCanceled", {"deepLinkUrl": "game://event"}]""");
            Assert.Null(Sdk.Await<NZResult<string>>(done => NZPromotionUI.ShowEndingPromotionPopups(done)).content);
            Assert.Equal(9001, Sdk.Await<NZResult>(done => NZPromotionUI.ShowEndingPromotionPopup(done)).code);
        });

        [Fact]
        public void Infodesk() => Sdk.Run(() =>
        {
            // The wire values are lower-case words (updateRequired, close, once, terminate) that
            // map to enum members. verRecent and msg are read as appLatestVersion and message.
            Define("Infodesk.getCurrentInfodesk", """
                [200, "Success", {"infodesk": {"appVerStatus": "updateRequired", "svcStatus": "close", "verRecent": "1.2.3", "marketUrl": "market://game",
                  "notices": [{"noticeId": "n1", "msg": "Maintenance", "link": "https://notice", "displayRule": "once", "actionOnClose": "terminate"}],
                  "appOption": {"termsOfServiceUrl": "https://terms"}}}]
                """);
            var infodesk = NZInfodesk.currentInfodesk;
            Assert.Equal(NZInfodesk.NZInfodeskAppUpdateStatus.UpdateRequired, infodesk.appUpdateStatus);
            Assert.Equal(NZInfodesk.NZInfodeskAppServiceStatus.Close, infodesk.appServiceStatus);
            Assert.Equal(("1.2.3", "market://game"), (infodesk.appLatestVersion, infodesk.marketUrl));
            var notice = infodesk.notices.Single();
            Assert.Equal(("n1", "Maintenance", "https://notice"), (notice.noticeId, notice.message, notice.link));
            Assert.Equal(NZInfodesk.NZInfodeskNotice.NZDisplayRule.Once, notice.displayRule);
            Assert.Equal(NZInfodesk.NZInfodeskNotice.NZActionOnClose.Terminate, notice.actionOnClose);
            // An appOption entry is read by its key through Get.
            Assert.Equal("https://terms", infodesk.appOption.Get("termsOfServiceUrl"));

            // The nickname is sent under deviceNickname, and the 409 conflict comes back unchanged
            // in both forms.
            Define("Infodesk.registerWhitelist", """[409, "ConflictData", {}]""");
            Assert.Equal(409, NZInfodesk.RegisterWhitelist("my phone").code);
            Assert.Equal("my phone", Sdk.Sent("Valrinor://Infodesk.registerWhitelist")["deviceNickname"]);
            Assert.Equal(409, Sdk.Await<NZResult>(done => NZInfodesk.RegisterWhitelist("my phone", done)).code);
        });

        [Fact]
        public void PushSettings() => Sdk.Run(() =>
        {
            // PushOptionNight is sent as the string "night", and the enable flag in the reply
            // becomes the returned bool.
            Define("Push.isEnablePush", """[200, "Success", {"enable": true}]""");
            Assert.True(NZPush.IsEnablePush(NZPush.PushOptionNight));
            Assert.Equal("night", Sdk.Sent("Valrinor://Push.isEnablePush")["pushOption"]);
            Define("Push.enablePush", """[400, "BadRequest", {}]""");
            Assert.Equal(400, NZPush.EnablePush(NZPush.PushOptionPlayer, false).code);
            // The flag is sent as a boolean. The callback form sends true but reads the same 400
            // reply.
            Assert.Equal(false, Sdk.Sent("Valrinor://Push.enablePush")["enable"]);
            Assert.Equal(400, Sdk.Await<NZResult>(done => NZPush.EnablePush(NZPush.PushOptionPlayer, true, done)).code);
        });

        [Fact]
        public void Terms() => Sdk.Run(() =>
        {
            // hasNewTerms and termsVersion are properties that ask the broker, so each needs its
            // reply defined before it is read.
            Define("Terms.hasNewTerms", """[200, "Success", {"hasNewTerms": true}]""");
            Assert.True(NZTerms.hasNewTerms);
            Define("Terms.getTermsVersion", """[200, "Success", {"termsVersion": "v7"}]""");
            Assert.Equal("v7", NZTerms.termsVersion);
            Define("Terms.showTermsView", """[9001, "UserCanceled", {}]""");
            Assert.Equal(9001, NZTerms.ShowTermsView(NZTerms.TermsCodePrivacy).code);
            // TermsCodePrivacy is sent as "E002", and the agreements dictionary is sent as the
            // same instance.
            Assert.Equal("E002", Sdk.Sent("Valrinor://Terms.showTermsView")["termsCode"]);
            var agreements = new Dictionary<string, bool> { { NZTerms.TermsCodePushNight, false } };
            Assert.Equal(200, NZTerms.SaveAgreement("v7", agreements).code);
            Assert.Same(agreements, Sdk.Sent("Valrinor://Terms.saveAgreement")["agreements"]);
            Assert.Equal(200, Sdk.Await<NZResult>(done => NZTerms.SaveAgreement("v7", agreements, done)).code);
        });

        [Fact]
        public void SupportViewsSendTheirKeys() => Sdk.Run(() =>
        {
            // Views opened without a key send an empty argument dictionary.
            NZSupport.ShowCSView();
            Assert.Empty(Sdk.Sent("Valrinor://Support.showCSView"));
            NZSupport.ShowNoticeView();
            Assert.Empty(Sdk.Sent("Valrinor://Support.showNoticeView"));
            NZSupport.ShowNoticeView("notice-1");
            // This polls until the recorded request carries the key. GetValueOrDefault keeps the
            // earlier keyless record from throwing while it waits.
            Sdk.Until(() => "notice-1".Equals(Sdk.Sent("Valrinor://Support.showNoticeView").GetValueOrDefault("noticeKey")));
            NZSupport.ShowEventView("event-1");
            Assert.Equal("event-1", Sdk.Sent("Valrinor://Support.showEventView")["eventKey"]);
            // The callback form gives the reply's deepLinkUrl as its content.
            Define("Support.showNoticeView", """[200, "Success", {"deepLinkUrl": "game://notice"}]""");
            Assert.Equal("game://notice", Sdk.Await<NZResult<string>>(done => NZSupport.ShowNoticeView(done)).content);
        });

        [Fact]
        public void WebViewAndInvitations() => Sdk.Run(() =>
        {
            Define("Utility.showInAppWebView", """[200, "Success", {"deepLinkUrl": "game://home"}]""");
            Assert.Equal("game://home", Sdk.Await<NZResult<string>>(done => NZUtility.ShowInAppWebView("https://page", done)).content);
            NZUtility.ShowInAppWebView("https://other");
            // The call without a callback is checked by polling until the record for this URI
            // holds the second URL instead of the first.
            Sdk.Until(() => (string)Sdk.Sent("Valrinor://Utility.showInAppWebView")["url"] == "https://other");

            Define("Invitation.showShareCouponPopup", """[9001, "UserCanceled", {}]""");
            Assert.Equal(9001, Sdk.Await<NZResult>(done => NZInvitation.ShowShareCouponPopup(done)).code);
            Define("Invitation.showInvitationWebView", """[200, "Success", {"deepLinkUrl": "game://invite"}]""");
            Assert.Equal("game://invite", NZInvitation.ShowInvitationWebView().content);
            Assert.Equal("game://invite", Sdk.Await<NZResult<string>>(done => NZInvitation.ShowInvitationWebView(done)).content);
            // A 500 reply drops the deep link, as the 9001 popup reply does.
            Define("Invitation.showInvitationWebView", """[500, "InternalError", {"deepLinkUrl": "game://invite"}]""");
            Assert.Null(NZInvitation.ShowInvitationWebView().content);
        });

        [Fact]
        public void ReviewServerAddress() => Sdk.Run(() =>
        {
            // The address is returned exactly as given, including the port.
            Define("Review.getReviewServerAddress", """[200, "Success", {"reviewServerAddress": "review.example:8080"}]""");
            Assert.Equal("review.example:8080", NZReview.reviewServerAddress);
            // A success reply without the key gives null rather than an empty string.
            Define("Review.getReviewServerAddress", """[200, "Success", {}]""");
            Assert.Null(NZReview.reviewServerAddress);
        });

        [Fact]
        public void GameServerRelayGivesTheResponse() => Sdk.Run(() =>
        {
            // The relayed body is the reply's response object. The header dictionary is sent as
            // the same instance, and the timeout is sent as a long, which is why the tuple
            // compares against 3000L.
            Define("GameServer.request", """[200, "Success", {"response": {"gold": 10}}]""");
            var header = new Dictionary<string, object> { { "token", "t" } };
            Assert.Equal(10, NZGameServer.Request("/shop/buy", header, null, 3000).content["gold"]);
            var sent = Sdk.Sent("Valrinor://GameServer.request");
            Assert.Equal(("/shop/buy", header, 3000L), (sent["uri"], sent["header"], sent["timeout"]));
            Assert.Equal(10, Sdk.Await<NZResult<Dictionary<string, object>>>(done => NZGameServer.Request("/shop/buy", header, null, 3000, done)).content["gold"]);
            // On a 2001 timeout the content is null, even though the reply carries an empty
            // response object.
            Define("GameServer.request", """[2001, "ServerTimeout", {"response": {}}]""");
            Assert.Null(NZGameServer.Request("/shop/buy", header, null, 3000).content);
        });

        [Fact]
        public void MockedAnswersOnTheNativeBroker() => Sdk.Run(() =>
        {
            // Simulation is turned off so that Initialize picks the native broker. The finally
            // block turns it back on and puts Sdk.recorder back as impl, since later tests expect
            // that broker.
            NZSharedData.UseSimulation = false;
            try
            {
                InterfaceBroker.Initialize();
                Assert.IsType<InterfaceBrokerNative>(InterfaceBroker.impl);
                var promotion = new NZPromotion(new Dictionary<string, object> { { "seq", 9 } });
                // A mock set up with Code and Description answers the call on the native broker.
                // Should sets the content, which comes back as the same object in both the
                // blocking and callback forms.
                NZMock.Method(() => NZPromotion.LoadEndingPromotion()).Code(200).Description("mocked").Should(promotion);
                var result = NZPromotion.LoadEndingPromotion();
                Assert.Equal((200, "mocked"), (result.code, result.description));
                Assert.Same(promotion, result.content);
                Assert.Same(promotion, Sdk.Await<NZResult<NZPromotion>>(done => NZPromotion.LoadEndingPromotion(done)).content);
                // A mock given only Should answers with 200 and an empty description.
                NZMock.Method(() => NZPromotion.LoadEndingPromotion()).Should(promotion);
                Assert.Equal((200, ""), (NZPromotion.LoadEndingPromotion().code, NZPromotion.LoadEndingPromotion().description));
                // Property mocks are stored under a URI built from the class name and a
                // get-prefixed property name, here NZPlayer.getPlayerId.
                NZMock.Select<NZPlayer>().Property(x => x.playerId).Should("p9");
                Assert.Equal("p9", NZMock.GetResult("Valrinor://NZPlayer.getPlayerId").content);

                // WithoutContent leaves the content null; the result carries only the 503 and an
                // empty description.
                NZMock.Method(() => NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Starting)).Code(503).WithoutContent();
                var promotions = NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Starting);
                Assert.Equal((503, ""), (promotions.code, promotions.description));
                Assert.Null(promotions.content);

                // Without a mock the request goes on to the implementation, which has no class for it.
                Assert.Equal(NZResult.NZResultCode.ClientException, NZAuth.Login("guest").code);
            }
            finally
            {
                NZSharedData.UseSimulation = true;
                InterfaceBroker.impl = Sdk.recorder;
            }
        });

        [Fact]
        public void OneSdkObjectAcrossScenes() => Sdk.Run(() =>
        {
            // The SDK object is a single GameObject that carries both NZRetain and NZApplication.
            var retained = Object.FindObjectOfType<NZRetain>();
            Assert.Same(retained.gameObject, Object.FindObjectOfType<NZApplication>().gameObject);
            // A second object given NZRetain must not survive: only the first NZRetain remains,
            // and the copy GameObject is gone.
            var copy = new GameObject("NZSdk");
            copy.AddComponent<NZRetain>();
            Assert.Equal(new Object[] { retained }, Object.FindObjectsOfType(typeof(NZRetain)));
            Assert.DoesNotContain(copy, Object.FindObjectsOfType(typeof(GameObject)));
            // Calling Initialize again must not add a second NZApplication.
            NZApplication.Initialize();
            Assert.Single(Object.FindObjectsOfType(typeof(NZApplication)));
        });
    }
}
