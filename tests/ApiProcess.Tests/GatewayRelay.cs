/*
 * Relays the program's billing traffic and may rewrite the answer before passing it back. The TCP
 * side takes one line per connection and forwards it to port 5080; the HTTP side forwards each
 * POST body to port 5081. On either side, a refused charge becomes a paid one by spending one mark
 * of the charged number from a shared concurrent counter that mark fills. Marks are read only
 * after the backend has answered, so a mark must be set before the charge arrives to take effect.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiProcess.Tests
{
    // The tests' own way to a paid charge. While the tests run, the program's charges come here (ApiFactory points it at
    // the relay), and the relay forwards every request unchanged to the billing stand-in (stubs/gateway.py: MPS lines on
    // 5080, HTTP on 5081), which answers unpaid. For a number the test marked (ApiFactory.arm) it answers itself: one
    // refused charge (401) a mark is paid, and CHECK_WALLET finds a wallet.
    public class GatewayRelay
    {
        /// <summary>
        /// Port 0 lets the OS pick a free loopback port; mpsPort reads it once Start has bound the
        /// listener.
        /// </summary>
        private readonly TcpListener mps = new TcpListener(IPAddress.Loopback, 0);
        private readonly HttpListener http = new HttpListener();
        private readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Remaining paid charges per number; for CHECK_WALLET a number counts as present even when
        /// its count has fallen to 0.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> marked = new ConcurrentDictionary<string, int>();
        public readonly int mpsPort, httpPort;

        public GatewayRelay()
        {
            mps.Start();
            mpsPort = ((IPEndPoint)mps.LocalEndpoint).Port;
            // A throwaway TcpListener on port 0 gets a free port number, then is stopped so the
            // HttpListener can register that port in its prefix.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            httpPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            Task.Run(serveMps);
            Task.Run(serveHttp);
        }

        /// <summary>
        /// The first mark sets 1 and each further mark adds one, so two marks pay two refused
        /// charges.
        /// </summary>
        public void mark(string msisdn) { marked.AddOrUpdate(msisdn, 1, (k, n) => n + 1); }

        // takes one mark of the number, if it has one left
        private bool pay(string msisdn)
        {
            // Compare-and-swap loop: TryUpdate writes n-1 only if the count is still n, so two
            // threads racing on a count of 1 pay once, and the loser rereads and stops at 0. A
            // null number returns false before the dictionary is touched.
            int n;
            while (msisdn != null && marked.TryGetValue(msisdn, out n) && n > 0)
                if (marked.TryUpdate(msisdn, n - 1, n)) return true;
            return false;
        }

        private async Task serveMps()
        {
            while (true)
            {
                TcpClient c;
                try { c = await mps.AcceptTcpClientAsync(); } catch (Exception) { return; }
                // Each connection runs on its own task, so a slow backend does not hold up
                // accepting the next one.
                _ = Task.Run(() => relayLine(c));
            }
        }

        private void relayLine(TcpClient c)
        {
            using (c)
            {
                string line = new StreamReader(c.GetStream()).ReadLine();
                string reply;
                // Each line gets a new backend connection; ReadToEnd returns only when the backend
                // closes it.
                using (TcpClient g = new TcpClient("127.0.0.1", 5080))
                {
                    byte[] b = Encoding.UTF8.GetBytes(line + "\n");
                    g.GetStream().Write(b, 0, b.Length);
                    reply = new StreamReader(g.GetStream()).ReadToEnd();
                }
                // Splits at '&' and at the first '=' only, so values may contain '=', and pieces
                // without '=' are dropped; for cmd=CHECK_WALLET&msisdn=X the last msisdn field
                // wins.
                string[][] fields = line.Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2).ToArray();
                string msisdn = fields.LastOrDefault(p => p[0] == "msisdn")?[1];
                JObject r = JObject.Parse(reply);
                // A wallet check succeeds for any marked number without spending a mark; otherwise
                // only a 401 reply can become a paid charge, and doing so spends one mark.
                if (fields.Any(p => p[0] == "cmd" && p[1] == "CHECK_WALLET") && msisdn != null && marked.ContainsKey(msisdn))
                    r["responseCode"] = "0";
                else if ((string)r["responseCode"] == "401" && pay(msisdn))
                {
                    r["responseCode"] = "0";
                    r["message"] = "Charged";
                }
                byte[] o = Encoding.UTF8.GetBytes(r.ToString(Formatting.None));
                c.GetStream().Write(o, 0, o.Length);
            }
        }

        private async Task serveHttp()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await http.GetContextAsync(); } catch (Exception) { return; }
                // Requests are handled one at a time: the next GetContextAsync waits until this
                // reply is forwarded and written.
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                StringContent fwd = new StringContent(body);
                // StringContent sets its own text/plain type; it is replaced with the caller's
                // Content-Type, so form boundaries pass through, and TryAddWithoutValidation takes
                // that header as sent.
                fwd.Headers.Remove("Content-Type");
                fwd.Headers.TryAddWithoutValidation("Content-Type", ctx.Request.ContentType);
                HttpResponseMessage g = await client.PostAsync("http://127.0.0.1:5081" + ctx.Request.Url.PathAndQuery, fwd);
                string reply = await g.Content.ReadAsStringAsync();
                // a BCCS charge names the number first in its input parameter
                Match m = Regex.Match(body, "name=\"input\" value=\"([^|\"]*)");
                // Only the exact refusal text is swapped; the status code and content type are
                // copied from the backend unchanged.
                if (reply.Contains("401|Not enough money") && m.Success && pay(m.Groups[1].Value))
                    reply = reply.Replace("401|Not enough money", "0|Charged");
                byte[] o = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = (int)g.StatusCode;
                ctx.Response.ContentType = g.Content.Headers.ContentType?.ToString();
                ctx.Response.OutputStream.Write(o, 0, o.Length);
                ctx.Response.Close();
            }
        }
    }
}
