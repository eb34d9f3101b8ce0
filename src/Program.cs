/*
 * Starts the ASP.NET Core host. It loads log4net settings from log4net.config beside the binary
 * and registers controllers with Newtonsoft JSON and XML formatters, a memory cache and the
 * chargeProcess background service. It then maps the controllers and runs.
 */
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;

XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), new FileInfo(Path.Combine(System.AppContext.BaseDirectory, "log4net.config")));
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers()
    .AddNewtonsoftJson(o => o.SerializerSettings.ContractResolver = new DefaultContractResolver())
    .AddXmlSerializerFormatters();
builder.Services.AddMemoryCache();
builder.Services.AddHostedService<ApiProcess.Process.chargeProcess>();
var app = builder.Build();
app.MapControllers();
app.Run();

public partial class Program { }
