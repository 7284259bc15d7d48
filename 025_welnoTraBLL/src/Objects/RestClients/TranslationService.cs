/*
 * Manages resource file translations through a REST service reached with an IRestClient. It loads
 * the translations for a language, lists the available languages and posts dynamic objects to add,
 * copy or create resource files. Every call checks for HTTP 200: translations and the results of
 * the post calls come back as raw response text, languages are deserialized to a string array, and
 * any other status throws the same generic exception.
 */
using System;
using System.Dynamic;
using System.Net;
using Newtonsoft.Json;
using RestSharp;

namespace welnoTra.BLL.Objects.RestClients
{
    public class TranslationService
    {
        private readonly IRestClient _client;

        public TranslationService(IRestClient client)
        {
            _client = client;
            
        }

        public TranslationService(string apiBasePath)
        {
            _client = new RestClient(apiBasePath);
        }

        public string LoadResourceFileTranslations(string language = "")
        {
            // A null or empty language sends no language parameter. For example, "de" requests
            // Resource/GetResx?language=de.
            var req = new RestRequest(string.IsNullOrEmpty(language) ? ("Resource/GetResx") : string.Format("Resource/GetResx?language={0}", language));
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The content is returned as raw text without being deserialized, so parsing is
                // left to the caller.
                return response.Content;
            }
            
            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }

        public string[] LoadResourceFileLanguages()
        {
            var req = new RestRequest("Resource/GetLanguages");
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The body is expected to be a JSON array of strings.
                return JsonConvert.DeserializeObject<string[]>(response.Content);
            }

            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }

        public string UpdateFileTranslations(ExpandoObject item)
        {
            var req = new RestRequest("Resource/AddOrUpdateResx", Method.POST);
            // The ExpandoObject's members become the JSON body as they are, so the caller decides
            // which fields the service receives.
            req.AddJsonBody(item);
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content;
            }
            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }

        public string CopyTranslationsFile(ExpandoObject item)
        {
            var req = new RestRequest("Resource/CopyResxFile", Method.POST);
            // Sent to the same base client as the other calls, and the raw response text is passed
            // back on success.
            req.AddJsonBody(item);
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content;
            }
            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }

        public string CreateTranslationsFile(ExpandoObject item)
        {
            // Like the other post methods, this returns the raw response text on success and
            // throws the same message on any other status.
            var req = new RestRequest("Resource/CreateResxFile", Method.POST);
            req.AddJsonBody(item);
            var response = _client.Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content;
            }

            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }
    }
}
