/*
 * Carries charge records to a background worker. chargeObj holds the string fields of one charge,
 * and Variable.chargerObj is a process-wide concurrent queue of them. chargeProcess runs as a
 * hosted service that empties the queue and then waits 200 ms, repeating until the host stops.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Microsoft.Extensions.Hosting;

namespace ApiProcess.Process
{
    public class chargeObj
    {
        public string username { get; set; }
        public string password { get; set; }
        public string serviceid { get; set; }
        public string msisdn { get; set; }
        public string chargetime { get; set; }
        public string paramss { get; set; }
        public string mode { get; set; }
        public string amount { get; set; }
        public string cmd { get; set; }
        public string transaction { get; set; }
        public string prefix { get; set; }
    }

    public static class Variable
    {
        /// <summary>
        /// The queue is static and thread-safe, so request threads can enqueue while the service
        /// dequeues, without locks.
        /// </summary>
        public static ConcurrentQueue<chargeObj> chargerObj = new ConcurrentQueue<chargeObj>();
    }

    // Drains the charge notifications that webservice.resultRequest queues into MPS_PKG.PROCESS_SMS_CHARGE.
    public class chargeProcess : BackgroundService
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(chargeProcess));

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                chargeObj c;
                while (Variable.chargerObj.TryDequeue(out c))
                {
                    try
                    {
                        // The arguments follow ProcessCharge's order, in which prefix comes before
                        // cmd and transaction, unlike the field order of chargeObj.
                        ResfullApi.Models.webserviceDataAccess.ProcessCharge(c.username, c.password, c.serviceid, c.msisdn, c.chargetime, c.paramss, c.mode, c.amount, c.prefix, c.cmd, c.transaction);
                        logger.Info("Process charge " + c.msisdn + " " + c.transaction + " done");
                    }
                    catch (Exception ex)
                    {
                        // A record whose processing throws is logged and dropped; it is not put
                        // back on the queue.
                        logger.Info("Process charge err: " + ex.ToString());
                    }
                }
                // ContinueWith swallows the cancellation of the delay, so stopping ends the loop
                // at the while test rather than through an exception.
                await Task.Delay(200, stoppingToken).ContinueWith(t => { });
            }
        }
    }
}
