/*
 * Wraps one player record as a string-keyed dictionary and fetches players in batches through
 * InterfaceBroker. Each fetch has one core method that builds a request dictionary, names an
 * endpoint, and turns the reply into NZPlayer objects only when the code equals
 * NZResult.NZResultCode.Success. The out-parameter and callback overloads all funnel into that
 * core method. Properties read fields by fixed keys, falling back to null or an empty dictionary
 * when a field is absent.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    [System.Serializable]
    public class NZPlayer : NZObject<string, object>
    {
        internal NZPlayer()
        { }

        /// <summary>
        /// Wraps a reply dictionary; the load methods build each player this way from one element
        /// of the reply's players entry.
        /// </summary>
        internal NZPlayer(Dictionary<string, object> dic)
            : base(dic)
        { }

        private static readonly string keyPlayerId = "playerId";
        private static readonly string keyCustomProperty = "customProperty";

        #region - attributes

        public string playerId
        {
            get { return this.GetValueOrDefault<string, string>(keyPlayerId, null); }
        }

        /// <summary>
        /// Reads the nested dictionary on every access; a null stored value is replaced by a fresh
        /// empty dictionary, so callers get a non-null result.
        /// </summary>
        internal Dictionary<string, object> customProperty
        {
            get
            {
                var rt = this.GetValueOrDefault<string, Dictionary<string, object>>(
                    keyCustomProperty,
                    new Dictionary<string, object>()
                );
                return (rt == null) ? new Dictionary<string, object>() : rt;
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the key is absent. A present value is cast to string, so a non-string
        /// value throws InvalidCastException, and a null key makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public string GetCustomProperty(string key)
        {
            if (customProperty == null)
                return null;

            if (!customProperty.ContainsKey(key))
                return null;
            return (string)customProperty[key];
        }

        /// <summary>
        /// The same two result codes appear here as int fields and below as enum members with
        /// matching values, so either form can be compared with a result code.
        /// </summary>
        public class NZPlayerResultCode
        {
            public static readonly int PlayerPunishment = 461;
            public static readonly int PlayerUnregistered = 463;
        }

        public enum _NZPlayerResultCode
        {
            PlayerPunishment = 461,
            PlayerUnregistered = 463
        }

        #region - static methods

        /// <summary>
        /// Sends the id list under playerIds and returns what Acquire yields from the request. On
        /// any code other than success the parser returns an empty list rather than null.
        /// </summary>
        public static NZResult<List<NZPlayer>> LoadPlayers(List<string> playerIds)
        {
            using (new Logger())
            {
                return InterfaceBroker.Request<List<NZPlayer>>(
                    "Valrinor://Player.loadPlayers",
                    delegate ()
                    {
                        var dic = new Dictionary<string, object>();
                        dic.Add("playerIds", playerIds);
                        return dic;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        var players = new List<NZPlayer>();
                        if (code == NZResult.NZResultCode.Success)
                        {
                            // Expects the players entry to be an array of dictionaries; each
                            // element becomes one NZPlayer, in reply order.
                            foreach (Dictionary<string, object> v in (Dictionary<String, object>[])contents["players"])
                            {
                                players.Add(new NZPlayer(v));
                            }
                        }
                        return players;
                    }).Acquire();
            }
        }

        /// <summary>
        /// Runs the synchronous load and copies result.content into the out parameter, so callers
        /// get the status as the return value and the list separately.
        /// </summary>
        public static NZResult LoadPlayers(List<string> playerIds, out List<NZPlayer> players)
        {
            NZResult<List<NZPlayer>> result = LoadPlayers(playerIds);
            players = result.content;
            return result;
        }

        /// <summary>
        /// Hands the synchronous load to Async.RunAsync together with the callback; platformIds is
        /// forwarded unchanged as the playerIds argument.
        /// </summary>
        public static void LoadPlayers(List<string> platformIds, Action<NZResult<List<NZPlayer>>> callback)
        {
            Async.RunAsync<List<NZPlayer>>(
                delegate ()
                {
                    return LoadPlayers(platformIds);
                },
                callback
            );
        }

        /// <summary>
        /// Same work delegate as the previous overload, but the callback receives the result and
        /// the list as two separate arguments.
        /// </summary>
        public static void LoadPlayers(List<string> platformIds, Action<NZResult, List<NZPlayer>> callback)
        {
            Async.RunAsync<List<NZPlayer>>(
                delegate ()
                {
                    return LoadPlayers(platformIds);
                },
                callback
            );
        }

        /// <summary>
        /// Posts the ids under idpIds. The reply's players entry is a dictionary keyed by id, and
        /// each value becomes an NZPlayer under the same key; for example, a reply holding entries
        /// "a" and "b" yields a two-entry map. A non-success code yields an empty map.
        /// </summary>
        public static NZResult<Dictionary<string, NZPlayer>> LoadPlayersWithIdpIds(List<string> idpIds)
        {
            using (new Logger())
            {
                return InterfaceBroker.Request<Dictionary<string, NZPlayer>>(
                    "Valrinor://Player.loadPlayersWithIdpIds",
                    delegate ()
                    {
                        var dic = new Dictionary<string, object>();
                        dic.Add("idpIds", idpIds);
                        return dic;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        var players = new Dictionary<string, NZPlayer>();
                        if (code == NZResult.NZResultCode.Success)
                        {
                            Dictionary<string, object> players_dict =
                                (Dictionary<string, object>)contents["players"];
                            foreach (KeyValuePair<string, object> v in players_dict)
                            {
                                players[v.Key] = new NZPlayer((Dictionary<string, object>)v.Value);
                            }
                        }
                        return players;
                    }).Acquire();
            }
        }

        /// <summary>
        /// Synchronous load whose content is copied into the out parameter alongside the returned
        /// status.
        /// </summary>
        public static NZResult LoadPlayersWithIdpIds(List<string> idpIds, out Dictionary<string, NZPlayer> players)
        {
            NZResult<Dictionary<string, NZPlayer>> result = LoadPlayersWithIdpIds(idpIds);
            players = result.content;
            return result;
        }

        /// <summary>
        /// Runs the synchronous id-provider load on Async.RunAsync and delivers the single result
        /// object to the callback.
        /// </summary>
        public static void LoadPlayersWithIdpIds(List<string> idpIds, Action<NZResult<Dictionary<string, NZPlayer>>> callback)
        {
            Async.RunAsync<Dictionary<string, NZPlayer>>(
                delegate ()
                {
                    return LoadPlayersWithIdpIds(idpIds);
                },
                callback
            );
        }

        /// <summary>
        /// Same as above, but the callback takes the status and the map as separate arguments.
        /// </summary>
        public static void LoadPlayersWithIdpIds(List<string> idpIds, Action<NZResult, Dictionary<string, NZPlayer>> callback)
        {
            Async.RunAsync<Dictionary<string, NZPlayer>>(
                delegate ()
                {
                    return LoadPlayersWithIdpIds(idpIds);
                },
                callback
            );
        }

        #endregion
    }
}
