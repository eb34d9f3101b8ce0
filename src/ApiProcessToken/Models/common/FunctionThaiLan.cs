using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonObj.common;
using CommonObj.lotoModel;

namespace ApiProcessToken.Models.common
{
    public static class FunctionThaiLan
    {
        // Up to total free ticket codes of the term, at random, leaving out those already bought.
        // The codes are loaded from the term's rows in the database when the key space is empty or holds another term's
        // codes (each code's value is its term).
        public static List<string> getListTicketFree(redisConnection redis, short total, string termId)
        {
            List<string> codes = redis.getAllkeyByPatternRegex(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, "*");
            if (codes.Count == 0 || redis.getByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, codes[0]) != termId)
            {
                foreach (string code in codes)
                    redis.delByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, code);
                codes.Clear();
                DataSet ds = ResfullApi.Models.bet.lotoDataAccess.getFreeTicket(termId);
                if (ds != null)
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        redis.setByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, row["code"].ToString(), termId, new TimeSpan(360, 0, 0));
                        codes.Add(row["code"].ToString());
                    }
            }
            return codes
                .Where(code => !redis.existsByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_BUY, code + "_" + termId))
                .OrderBy(code => Guid.NewGuid()).Take(total).ToList();
        }

        // The requested ticket codes that are already bought in the term.
        public static List<string> getListTicketBuy(redisConnection redis, buyTicketObj obj, string termId)
        {
            return obj.ticket.Select(t => t.code)
                .Where(code => redis.existsByKey(redis.DB_INDEX_DATA_TICKET_UNIQUE_BUY, code + "_" + termId)).ToList();
        }
    }
}
