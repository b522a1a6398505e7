// Stand-in host for the REST services the connectors call: starts every IService of this assembly on one port.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace RestStandIn
{
    /// <summary>One stood-in service: its routes, under its path prefix, and the state it keeps.</summary>
    public interface IService
    {
        /// <summary>First path segment of every route of the service, e.g. "dolarapi".</summary>
        string Prefix { get; }

        void Map(IEndpointRouteBuilder routes);
    }

    /// <summary>The running stand-in: <c>StandIn.Start(0)</c> takes a free port (tests), <c>BaseUrl</c> is http://127.0.0.1:port.</summary>
    public sealed class StandIn : IDisposable
    {
        private readonly WebApplication _app;

        public IReadOnlyList<IService> Services { get; }
        public string BaseUrl { get; }

        private StandIn(WebApplication app, IReadOnlyList<IService> services, string baseUrl) {
            _app = app;
            Services = services;
            BaseUrl = baseUrl;
        }

        public static StandIn Start(int port) {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            var services = typeof(StandIn).Assembly.GetTypes()
                .Where(t => typeof(IService).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .OrderBy(t => t.Name)
                .Select(t => (IService)Activator.CreateInstance(t))
                .ToList();
            foreach (var service in services) service.Map(app.MapGroup("/" + service.Prefix));
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new StandIn(app, services, address.TrimEnd('/'));
        }

        /// <summary>The running instance of a service, to put data in or read what it received (tests).</summary>
        public T Service<T>() where T : IService => Services.OfType<T>().Single();

        /// <summary>Blocks until the process is told to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown() => _app.WaitForShutdownAsync().GetAwaiter().GetResult();

        public void Dispose() {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
