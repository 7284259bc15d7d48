/*
 * Reads template metadata from a REST service through an IRestClient, which is either supplied by
 * the caller or built from a base path. It can list template names, fetch all metadata or fetch
 * one template's metadata by id. Each call sends a GET, deserializes the body with Json.NET when
 * the status is 200, and otherwise throws the same generic exception.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;

namespace welnoTra.BLL.Objects.RestClients
{
    public class TemplateMetaService
    {
        private readonly IRestClient _client;

        public TemplateMetaService(IRestClient client)
        {
            _client = client;
        }

        public TemplateMetaService(string apiBasePath)
        {
            _client = new RestClient(apiBasePath);
        }

        public List<string> GetTemplateList()
        {
            // Copies the deserialized names into a List. The request runs when ListTemplates is
            // called, before the copy.
            return ListTemplates().ToList();
        }

        public IEnumerable<string> ListTemplates()
        {
            var req = new RestRequest("api/TemplateMeta/ListTemplates");
            var response = _client.Execute(req);
            // Any status other than 200, including a failed connection, skips deserialization and
            // ends in the exception below.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<IEnumerable<string>>(response.Content);
            }

            throw new Exception("Error in service, please check url.");
        }

        public List<TemplateMeta> GetAllTemplateMeta()
        {
            var req = new RestRequest("api/TemplateMeta/GetAllTemplateMeta");
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<List<TemplateMeta>>(response.Content);
            }
            throw new Exception("Error in service, please check url.");
        }

        public TemplateMeta GetTemplateMeta(string id)
        {
            // The id goes into the query string as given.
            var req = new RestRequest(string.Format("api/TemplateMeta/GetTemplateMeta?id={0}", id));
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<TemplateMeta>(response.Content);
            }
            throw new Exception("Error in service, please check url.");
        }
    }
}
