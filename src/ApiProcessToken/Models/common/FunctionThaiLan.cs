using System;
using System.Collections.Generic;
using System.Linq;
using CommonObj.common;
using CommonObj.lotoModel;

namespace ApiProcessToken.Models.common
{
    public static class FunctionThaiLan
    {
        // Up to total free ticket codes of the term, at random, leaving out those already bought.
        public static List<string> getListTicketFree(redisConnection redis, short total, string termId)
        {
            return redis.getAllkeyByPatternRegex(redis.DB_INDEX_DATA_TICKET_UNIQUE_FREE, "*")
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
