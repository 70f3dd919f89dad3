using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using CrmServer;
using LANTEBEX.RibbonEditor.CRMService;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The page's messages go to the one Console, and the page reads the one static ServiceUrl.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The stand-in organization, started in-process on a free loopback port for one test.
    /// </summary>
    public sealed class CrmServerHost : IDisposable
    {
        private readonly WebApplication app;

        public CrmServerHost()
        {
            app = Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            Url = new Uri(app.Urls.First());
            Organization = app.Services.GetRequiredService<Organization>();
        }

        public Uri Url { get; }

        public Organization Organization { get; }

        public Entity[] Records(string entityName)
        {
            return Organization.RetrieveMultiple(new QueryExpression { EntityName = entityName }).Entities.ToArray();
        }

        public Guid Add(string entityName, params (string Name, object Value)[] attributes)
        {
            Entity record = new Entity { LogicalName = entityName };
            foreach (var attribute in attributes)
                record[attribute.Name] = attribute.Value;
            return Organization.Create(record);
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// One part of a solution package.
        /// </summary>
        public static XDocument Part(byte[] package, string name)
        {
            using (ZipArchive archive = new ZipArchive(new MemoryStream(package)))
            using (Stream stream = archive.GetEntry(name).Open())
                return XDocument.Load(stream);
        }
    }
}
