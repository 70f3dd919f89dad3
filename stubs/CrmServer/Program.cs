// Stand-in for the CRM 2011 Organization service, which cannot be had here: a small SOAP 1.1
// server that keeps its records in memory and takes its entities from metadata.xml. It answers
// the operations that the ribbon editor and the settings page call, nothing more.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace CrmServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the app; "--urls" sets where it listens.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton(new Organization(Path.Combine(AppContext.BaseDirectory, "metadata.xml")));
            WebApplication app = builder.Build();
            app.MapPost("/{**path}", SoapEndpoint.Handle);
            return app;
        }
    }
}
