/*
 * Wraps a StackExchange.Redis connection for string, list and per-database key operations. A
 * constructor fills the ConfigurationOptions, and connet must run before any data method, because
 * it is the only place that sets redis and db. Connections are cached in a static dictionary keyed
 * by the options' string form, so instances with the same settings share one multiplexer. Methods
 * taking dbIndex open that numbered database on each call, while the others use the default
 * database.
 */
using StackExchange.Redis;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CommonObj.common
{
   public class redisConnection
    {
        private static readonly ConcurrentDictionary<string, ConnectionMultiplexer> shared = new ConcurrentDictionary<string, ConnectionMultiplexer>();
        private ConnectionMultiplexer redis = null;
        private IDatabase db;
        private ConfigurationOptions option = new ConfigurationOptions();
        public int DB_INDEX_TOKEN = 0;
        public int DB_INDEX_DATA_USER = 1;
        public int DB_INDEX_DATA_TICKET_SEARCH = 2;
        public int DB_INDEX_DATA_TICKET_UNIQUE_FREE = 3;
        public int DB_INDEX_DATA_TICKET_UNIQUE_BUY = 4;
        public int TOKEN_TIMEOUT_DEFAULT = 1800;
        public redisConnection(){
           
        }
        public redisConnection(string host, string port,string pwd,bool abort = false)
        {
            option.EndPoints.Add(host+":"+ port);
            option.Password = pwd;
            // Synchronous calls wait up to 30000 ms, or 30 seconds, before timing out.
            option.SyncTimeout = 30000;
            // With abort false, Connect still returns a multiplexer when the server is
            // unreachable, and isConnet then reports false.
            option.AbortOnConnectFail = abort;
            
        }
        public bool connet(){
            redis = shared.GetOrAdd(option.ToString(), k => ConnectionMultiplexer.Connect(option));
            db = redis.GetDatabase();
            return redis.IsConnected;

        }
        public bool isConnet()
        {
            if (redis == null)
                return false;
            return redis.IsConnected;
        }
        public bool setString(string key,string value)
        {
            return db.StringSet(key, value);
        }
        public string getString(string key)
        {
           return db.StringGet(key);
        }
        public string[] getListString(string key)
        {
            // A missing or empty list yields an empty array, not null.
            string[] arr = new string[0];
            var num = db.ListLength(key);
            if(num > 0)
            {
              // A start of 0 with the default stop reads the whole list.
              var list = db.ListRange(key,0);
                arr = new string[num];
               for(int index = 0; index< num;index++)
                {
                    // Appending "" turns each RedisValue into a string.
                    arr[index] = list[index] + "";
                }

            }
            return arr;
        }
        public bool setListString(string key,string[] data)
        {
            // All items are pushed to the tail in one call, keeping their order after any existing
            // items.
            db.ListRightPush(key, data.Select(x => (RedisValue)x).ToArray());



            return true;
        }
        public bool existsByKey(int dbIndex, string key)
        {
            return redis.GetDatabase(dbIndex).KeyExists(key);
        }
        public string getByKey(int dbIndex, string key)
        {
            return redis.GetDatabase(dbIndex).StringGet(key);
        }
        public bool setByKey(int dbIndex, string key, string value, TimeSpan expiry)
        {
            return redis.GetDatabase(dbIndex).StringSet(key, value, expiry);
        }
        public bool delByKey(int dbIndex, string key)
        {
            return redis.GetDatabase(dbIndex).KeyDelete(key);
        }
        public List<string> getAllkeyByPatternRegex(int dbIndex, string pattern)
        {
            // Only the first configured endpoint is scanned, and the pattern uses Redis glob
            // syntax.
            var server = redis.GetServer(redis.GetEndPoints()[0]);
            return server.Keys(dbIndex, pattern).Select(k => (string)k).ToList();
        }
    }
}
