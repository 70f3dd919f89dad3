// Part of the stand-in for the CRM 2011 Organization service: reads the SOAP 1.1 calls of the
// Organization.svc/web endpoint with the client's own data contracts and answers them, a failure
// as a SOAP fault.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using LANTEBEX.RibbonEditor.CRMService;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace CrmServer
{
    public static class SoapEndpoint
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Services = XrmNamespaces.Services;

        public static async Task Handle(HttpContext context)
        {
            // The CRM 2011 Organization.svc/web endpoint only answers calls from an authenticated
            // session, but this stub reads and answers any request without checking who sent it.
            if (!context.Request.Path.Value.EndsWith("Organization.svc/web"))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            Organization organization = context.RequestServices.GetRequiredService<Organization>();
            XDocument request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
            XElement operation = request.Root.Element(Soap + "Body").Elements().First();
            string name = operation.Name.LocalName;
            XElement answer;
            try
            {
                object result = null;
                switch (name)
                {
                    case "Create":
                        result = organization.Create(Read<Entity>(operation, "entity"));
                        break;
                    case "Update":
                        organization.Update(Read<Entity>(operation, "entity"));
                        break;
                    case "Delete":
                        organization.Delete(Read<string>(operation, "entityName"), Read<Guid>(operation, "id"));
                        break;
                    case "RetrieveMultiple":
                        result = organization.RetrieveMultiple(Read<QueryExpression>(operation, "query"));
                        break;
                    case "Execute":
                        result = organization.Execute(Read<OrganizationRequest>(operation, "request"));
                        break;
                    default:
                        // The CRM 2011 Organization service also takes Retrieve, Associate and
                        // Disassociate, which work there but in this stub end in the SOAP fault
                        // built below.
                        throw new InvalidOperationException("The operation " + name + " is not supported.");
                }
                answer = new XElement(Services + (name + "Response"));
                if (result != null)
                {
                    answer.Add(Write(result, name + "Result"));
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message));
            }
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", answer));
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting));
        }

        private static T Read<T>(XElement operation, string parameter)
        {
            XElement element = operation.Element(Services + parameter);
            return (T)new DataContractSerializer(typeof(T), parameter, XrmNamespaces.Services).ReadObject(element.CreateReader());
        }

        private static XElement Write(object value, string elementName)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                new DataContractSerializer(value.GetType(), elementName, XrmNamespaces.Services).WriteObject(writer, value);
            }
            return XElement.Parse(text.ToString());
        }
    }
}
