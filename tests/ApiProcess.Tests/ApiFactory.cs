using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace ApiProcess.Tests
{
    // The real program on the in-memory server, against the PostgreSQL and Redis that stubs/up starts.
    // The in-memory server has no remote address, which every action logs: the filter gives it 127.0.0.1.
    // Its charges go to the tests' relay (GatewayRelay): webConfig MPS_PORT through the environment, and the service rows
    // that carry the billing stand-in's address (stubs/gateway.py: 5080, 5081) moved to the relay until the tests end.
    public class ApiFactory : WebApplicationFactory<Program>
    {
        private static readonly GatewayRelay relay = new GatewayRelay();

        public ApiFactory()
        {
            Environment.SetEnvironmentVariable("webConfig__MPS_PORT", relay.mpsPort.ToString());
            moveGateway("5080", relay.mpsPort.ToString(), "5081", relay.httpPort.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            moveGateway(relay.mpsPort.ToString(), "5080", relay.httpPort.ToString(), "5081");
            base.Dispose(disposing);
        }

        private static void moveGateway(string mpsFrom, string mpsTo, string httpFrom, string httpTo)
        {
            sql($"UPDATE mps_pkg.services SET mps_port = '{mpsTo}' WHERE mps_port = '{mpsFrom}'");
            sql($"UPDATE api_pkg.sys_service SET sv_charg_url = replace(sv_charg_url, '127.0.0.1:{httpFrom}/', '127.0.0.1:{httpTo}/')");
        }

        // the tests' own SQL, for rows no action makes or reads back: the first value of the answer
        public static string sql(string q)
        {
            using (NpgsqlConnection c = new NpgsqlConnection(ResfullApi.Models.Common.GetValuesAppSetting("webConfig", "ConnectionString")))
            {
                c.Open();
                return Convert.ToString(new NpgsqlCommand(q, c).ExecuteScalar());
            }
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.ConfigureServices(s => s.AddTransient<IStartupFilter, RemoteIpFilter>());
        }

        private class RemoteIpFilter : IStartupFilter
        {
            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
            {
                return app =>
                {
                    app.Use((ctx, nxt) => { ctx.Connection.RemoteIpAddress = IPAddress.Loopback; return nxt(); });
                    next(app);
                };
            }
        }

        public JObject post(string controller, string action, object body)
        {
            HttpClient client = CreateClient();
            string json = body is string s ? s : JObject.FromObject(body).ToString();
            HttpResponseMessage resp = client.PostAsync("/api/" + controller + "/" + action + "/data", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
            return JObject.Parse(resp.Content.ReadAsStringAsync().Result);
        }

        // marks the number in the relay: its next charge is paid
        public static void arm(string msisdn) { relay.mark(msisdn); }

        public string adminToken(string channel = "WEB")
        {
            JObject login = post("balance", "usersAdminLogin", new { users = "admin", pass = "admin123", channel = channel, language = "0" });
            Assert.Equal("0", (string)login["status"]);
            return (string)login["token"];
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFactory> { }
}
