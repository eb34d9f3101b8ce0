using StackExchange.Redis;
using System;
using System.Linq;

namespace CommonObj.common
{
   public class redisConnection
    {
        private ConnectionMultiplexer redis = null;
        private IDatabase db;
        private ConfigurationOptions option = new ConfigurationOptions();
        public redisConnection(){
           
        }
        public redisConnection(string host, string port,string pwd,bool abort = false)
        {
            option.EndPoints.Add(host+":"+ port);
            option.Password = pwd;
            option.SyncTimeout = 30000;
            option.AbortOnConnectFail = abort;
            
        }
        public bool connet(){
            redis = ConnectionMultiplexer.Connect(option);
            db = redis.GetDatabase();
            return redis.GetStatus().Contains("Connected:1");

        }
        public bool isConnet()
        {
            if (redis == null)
                return false;
            return redis.GetStatus().Contains("Connected:1");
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
            string[] arr = new string[1];
            var num = db.ListLength(key);
            if(num > 0)
            {
              var list = db.ListRange(key,0);
                arr = new string[num];
               for(int index = 0; index< num;index++)
                {
                    arr[index] = list[index] + "";
                }

            }
            return arr;
        }
        public bool setListString(string key,string[] data)
        {
            var list = getListString(key);
            db.ListLeftPush(key, data);
            if (list.Length <= 0)
                return true;
            for (int i = 0; i < list.Length; i++)
                db.ListLeftPush(key, list[i]);



            return true;
        }
    }
}
