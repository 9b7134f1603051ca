/*
 * Integration tests that run the whole server in memory through WebApplicationFactory.
 * CommServFactory points the CommServ connection string at a new SQLite file built from
 * commserv.sql. Every test in ExampleControllerTests shares one factory, and so one database,
 * which the server only reads. Send returns the status and the body parsed as JSON. One test
 * derives its own server with FailingBackend to reach the backend error path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CV.WebServer.Services;
using CV.WebServer.Stubs;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using XmlManagedMsg;
using Xunit;

namespace CV.WebServer.Tests
{
    /// <summary>
    /// The server on a temporary database made from stubs/commserv.sql.
    /// </summary>
    public class CommServFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// The random file name gives each factory instance its own database file.
        /// </summary>
        private readonly string _database = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");

        public CommServFactory()
        {
            using var connection = new SqliteConnection("Data Source=" + _database);
            connection.Open();
            using var command = connection.CreateCommand();
            // commserv.sql must be in the test output folder. The whole script runs as one
            // command, so it may hold several statements.
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "commserv.sql"));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Both database contexts and SignInMiddleware read this connection string.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("ConnectionStrings:CommServ", "Data Source=" + _database);

        protected override void Dispose(bool disposing)
        {
            // The server is disposed first, and only then is its database file deleted.
            base.Dispose(disposing);
            File.Delete(_database);
        }
    }

    public class ExampleControllerTests : IClassFixture<CommServFactory>
    {
        /// <summary>
        /// The tests expect the seed data to map this GUID to entity id 101.
        /// </summary>
        private const string KnownGuid = "8a2d6f3b-4c1e-4b9a-a7d5-0e3f9c2b1a68";

        private readonly WebApplicationFactory<Program> _factory;

        public ExampleControllerTests(CommServFactory factory)
        {
            _factory = factory;
        }

        private static async Task<(HttpStatusCode status, JsonNode body)> Send(WebApplicationFactory<Program> factory, HttpMethod method, string url,
            string contentType = null, string body = null, params (string key, string value)[] headers)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                // Content-Type is set only when there is a body; the server's middleware uses it
                // to choose JSON or XML.
                request.Content = new StringContent(body, Encoding.UTF8, contentType);
            }
            foreach (var (key, value) in headers)
            {
                request.Headers.Add(key, value);
            }
            // A new client for each call starts with no cookies from earlier requests.
            var response = await factory.CreateClient().SendAsync(request);
            return (response.StatusCode, JsonNode.Parse(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// Get and Post always target the shared factory.
        /// </summary>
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
            // "abc" cannot convert to int. The tests expect a 400 from the exception handler in
            // Program, with errorCode -1 and a message that names the value.
            var (status, body) = await Get("/Example/abc");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal(-1, (int)body["errorCode"]);
            Assert.Contains("abc", (string)body["errorMessage"]);
        }

        [Fact]
        public async Task Credentials_FromHeaders_AndANoLoginIs400()
        {
            var (status, body) = await Get("/Example/Credentials", ("login", "me"), ("password", "pw"), ("domainName", "dom"));
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("me", (string)body["login"]);
            Assert.Equal("dom", (string)body["domain"]);

            (status, body) = await Get("/Example/Credentials", ("password", "pw"));
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("Credentials error: expected 'login' value not provided.", (string)body["errorMessage"]);
        }

        [Fact]
        public async Task Credentials_ById_OnlyForTheSignedInUserItBelongsTo()
        {
            // The tests expect credential 10 to give alice's stored login in place of the header
            // login, and credential 20 to leave the header login.
            var (_, body) = await Get("/Example/Credentials", ("Authtoken", "alice-token"), ("credentialId", "10"), ("login", "me"), ("password", "pw"));
            Assert.Equal("alice-cm", (string)body["login"]);

            (_, body) = await Get("/Example/Credentials", ("Authtoken", "alice-token"), ("credentialId", "20"), ("login", "me"), ("password", "pw"));
            Assert.Equal("me", (string)body["login"]);
        }

        [Fact]
        public async Task Filter_KeepsEveryFqValue_AndIsFlaggedOnlyWithoutParameters()
        {
            // Both fq values are expected as a JSON array and limit as a string. With no query at
            // all, the filter is empty and the flag is true.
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
            // The expected text names the missing XPath and ends with a space.
            Assert.Equal("The following data is missing from the input: [EntityRequest/clientGUID] ", (string)body["errorMessage"]);
        }

        [Fact]
        public async Task MCCTransformXml_SetsTheIdOfAKnownGuid_OnlyWithItsHeader()
        {
            // Sending MCCTransformXml as true turns on the GUID lookup. The last request omits it,
            // and clientId stays 0.
            var mcc = ("MCCTransformXml", "true");
            var (_, body) = await Post("/Example/Entity", "application/json", $"{{\"clientName\":\"acme\",\"clientGUID\":\"{KnownGuid}\"}}", mcc);
            Assert.Equal(101, (int)body["clientId"]);

            (_, body) = await Post("/Example/Message", "application/xml", $"<EntityRequest><clientName>acme</clientName><clientGUID>{KnownGuid}</clientGUID></EntityRequest>", mcc);
            Assert.Equal(101, (int)body["clientId"]);

            // A string body is converted as XML only: JSON fails the request rather than running on the GUID.
            var (status, _) = await Post("/Example/Message", "application/json", $"{{\"EntityRequest\":{{\"clientGUID\":\"{KnownGuid}\"}}}}", mcc);
            Assert.Equal(HttpStatusCode.InternalServerError, status);

            (_, body) = await Post("/Example/Entity", "application/json", "{\"clientName\":\"acme\",\"clientGUID\":\"unknown\",\"clientId\":5}", mcc);
            // The unknown GUID finds no row, so the clientId of 5 from the body is kept.
            Assert.Equal(5, (int)body["clientId"]);

            (_, body) = await Post("/Example/Entity", "application/json", $"{{\"clientName\":\"acme\",\"clientGUID\":\"{KnownGuid}\"}}");
            Assert.Equal(0, (int)body["clientId"]);
        }

        /// <summary>
        /// Listing the interface again makes interface calls reach this new method instead of the
        /// base one. Entity's single-expected-type call lands here; the other overloads are
        /// inherited.
        /// </summary>
        private class FailingBackend : BackendProcessorService, IBackendProcessorService
        {
            public new (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, int userId, int localeId, string method, int line) => (5, null);
        }

        [Fact]
        public async Task Entity_NonZeroBackendCode_Is500()
        {
            // The derived server leaves the shared one untouched. ConfigureTestServices runs after
            // Program's registrations, so this singleton is the one resolved.
            var factory = _factory.WithWebHostBuilder(b => b.ConfigureTestServices(s => s.AddSingleton<IBackendProcessorService, FailingBackend>()));
            var (status, body) = await Send(factory, HttpMethod.Post, "/Example/Entity", "application/json", "{\"clientName\":\"acme\",\"clientGUID\":\"g\"}");
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal("Processing error 5, response : null", (string)body["errorMessage"]);
        }
    }
}
