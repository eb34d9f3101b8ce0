using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiProcess.Tests
{
    // The real program on the in-memory server, against the PostgreSQL and Redis that stubs/up starts.
    // The in-memory server has no remote address, which every action logs: the filter gives it 127.0.0.1.
    public class ApiFactory : WebApplicationFactory<Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // The startup filter is registered as a service, so the host applies it around the
            // program's own pipeline setup.
            builder.ConfigureServices(s => s.AddTransient<IStartupFilter, RemoteIpFilter>());
        }

        private class RemoteIpFilter : IStartupFilter
        {
            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
            {
                return app =>
                {
                    // The middleware is added before next(app), so it runs ahead of everything the
                    // program adds itself.
                    app.Use((ctx, nxt) => { ctx.Connection.RemoteIpAddress = IPAddress.Loopback; return nxt(); });
                    next(app);
                };
            }
        }

        public JObject post(string controller, string action, object body)
        {
            HttpClient client = CreateClient();
            // A string body is sent as it is, so it must already be JSON text. JObject.FromObject
            // would reject a string.
            string json = body is string s ? s : JObject.FromObject(body).ToString();
            HttpResponseMessage resp = client.PostAsync("/api/" + controller + "/" + action + "/data", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            // A non-200 answer fails the test here, before the body is parsed.
            Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
            return JObject.Parse(resp.Content.ReadAsStringAsync().Result);
        }

        // the test's own line to the billing stand-in (stubs/gateway.py): the next charge of the number succeeds
        public static void arm(string msisdn)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", 5080))
            {
                byte[] line = Encoding.UTF8.GetBytes("cmd=ARM&msisdn=" + msisdn + "\n");
                c.GetStream().Write(line, 0, line.Length);
                Assert.Contains("armed", new StreamReader(c.GetStream()).ReadToEnd());
            }
        }

        public string adminToken(string channel = "WEB")
        {
            JObject login = post("balance", "usersAdminLogin", new { users = "admin", pass = "admin123", channel = channel, language = "0" });
            // A status of "0" is the successful login. The token is only read after that check
            // passes.
            Assert.Equal("0", (string)login["status"]);
            return (string)login["token"];
        }
    }

    /// <summary>
    /// xUnit creates one ApiFactory for the "api" collection and gives the same instance to every
    /// test class in it. Those classes do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFactory> { }
}
