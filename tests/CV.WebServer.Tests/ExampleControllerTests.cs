using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CV.WebServer.Services;
using CV.WebServer.Stubs;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using XmlManagedMsg;
using Xunit;

namespace CV.WebServer.Tests
{
    public class ExampleControllerTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public ExampleControllerTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        private static async Task<(HttpStatusCode status, JsonNode body)> Send(WebApplicationFactory<Program> factory, HttpMethod method, string url,
            string contentType = null, string body = null, params (string key, string value)[] headers)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, contentType);
            }
            foreach (var (key, value) in headers)
            {
                request.Headers.Add(key, value);
            }
            var response = await factory.CreateClient().SendAsync(request);
            return (response.StatusCode, JsonNode.Parse(await response.Content.ReadAsStringAsync()));
        }

        private Task<(HttpStatusCode status, JsonNode body)> Get(string url, params (string key, string value)[] headers) =>
            Send(_factory, HttpMethod.Get, url, headers: headers);

        private Task<(HttpStatusCode status, JsonNode body)> Post(string url, string contentType, string body, params (string key, string value)[] headers) =>
            Send(_factory, HttpMethod.Post, url, contentType, body, headers);

        [Fact]
        public async Task Get_ReadsRouteQueryAndHeaderValues_OrTheirDefaults()
        {
            var (status, body) = await Get("/Example/42?name=bob&tag=a&tag=b", ("client", "curl"));
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(42, (int)body["id"]);
            Assert.Equal("bob", (string)body["name"]);
            Assert.Equal("curl", (string)body["client"]);
            Assert.Equal("a,b", (string)body["query"]["tag"]);
            Assert.Equal("http://localhost", (string)body["baseUrl"]);

            (_, body) = await Get("/Example/7");
            Assert.Equal("none", (string)body["name"]);
            Assert.Equal("none", (string)body["client"]);
        }

        [Fact]
        public async Task Get_NonIntegerId_Is400()
        {
            var (status, body) = await Get("/Example/abc");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal(-1, (int)body["errorCode"]);
            Assert.Contains("abc", (string)body["errorMessage"]);
        }

        [Fact]
        public async Task Filter_KeepsEveryFqValue_AndIsFlaggedOnlyWithoutParameters()
        {
            var (_, body) = await Get("/Example/Filter?fq=a&fq=b&limit=10");
            Assert.False((bool)body["noFilterParameter"]);
            Assert.Equal("[\"a\",\"b\"]", body["filter"]["fq"].ToJsonString());
            Assert.Equal("10", (string)body["filter"]["limit"]);

            (_, body) = await Get("/Example/Filter");
            Assert.True((bool)body["noFilterParameter"]);
            Assert.Empty(body["filter"].AsObject());
        }

        [Theory]
        [InlineData("application/xml", "<EntityRequest><clientName>acme</clientName><clientId>3</clientId></EntityRequest>")]
        [InlineData("application/json", "{\"EntityRequest\":{\"clientName\":\"acme\",\"clientId\":3}}")]
        public async Task Message_IsDecodedAndPassedToTheBackend(string contentType, string message)
        {
            var (status, body) = await Post("/Example/Message", contentType, message);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("acme", (string)body["clientName"]);
            Assert.Equal(3, (int)body["clientId"]);
        }

        [Theory]
        [InlineData("application/xml", "<EntityRequest><clientName>acme</clientName><clientGUID>g</clientGUID></EntityRequest>", "<EntityRequest><clientName>acme</clientName></EntityRequest>")]
        [InlineData("application/json", "{\"clientName\":\"acme\",\"clientGUID\":\"g\"}", "{\"clientName\":\"acme\"}")]
        public async Task Entity_NeedsItsMandatoryFields(string contentType, string complete, string missingGuid)
        {
            var (status, body) = await Post("/Example/Entity", contentType, complete);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("g", (string)body["clientGUID"]);

            (status, body) = await Post("/Example/Entity", contentType, missingGuid);
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("The following data is missing from the input: [EntityRequest/clientGUID] ", (string)body["errorMessage"]);
        }

        private class FailingBackend : BackendProcessorService, IBackendProcessorService
        {
            public new (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, int userId, int localeId, string method, int line) => (5, null);
        }

        [Fact]
        public async Task Entity_NonZeroBackendCode_Is500()
        {
            var factory = _factory.WithWebHostBuilder(b => b.ConfigureTestServices(s => s.AddSingleton<IBackendProcessorService, FailingBackend>()));
            var (status, body) = await Send(factory, HttpMethod.Post, "/Example/Entity", "application/json", "{\"clientName\":\"acme\",\"clientGUID\":\"g\"}");
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal("Processing error 5, response : null", (string)body["errorMessage"]);
        }
    }
}
