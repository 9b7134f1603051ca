/*
 * Example endpoints that each wrap one CVControllerBase helper and return what it gives as an
 * object, so the tests can check each helper through HTTP. Get and Filter read route, query and
 * header values. Credentials reads credential headers or a stored credential. Message takes the
 * body as raw XML text and decodes it itself. Entity lets model binding build an EntityRequest,
 * which the CVMandatoryFields filter checks first.
 */
using System;
using System.Linq;
using CV.WebServer.Filters;
using Microsoft.AspNetCore.Mvc;
using XmlManagedMsg;

namespace CV.WebServer.Controllers
{
    /// <summary>
    /// Example API whose actions each call the base helpers.
    /// </summary>
    public class ExampleController : CVControllerBase
    {
        public ExampleController(IServiceProvider provider) : base(provider)
        {
        }

        [HttpGet("Example/{id}")]
        public IActionResult Get()
        {
            var query = GetQueryParameters();
            return Ok(new
            {
                id = GetConvertParameter<int>("id"),
                name = GetConvertParameter("name", "none"),
                client = GetConvertHeaderValue("client", "none"),
                query = query.AllKeys.ToDictionary(key => key, key => query[key]),
                baseUrl = GetBaseUrl(HttpContext)
            });
        }

        [HttpGet("Example/Credentials")]
        public IActionResult Credentials()
        {
            // The password is read but left out of the answer; the tests expect a 400 when the
            // login header is missing.
            var (login, _, domain) = GetConvertCredentials(CredentialsExpectedTokens.Login | CredentialsExpectedTokens.Password);
            return Ok(new { login, domain });
        }

        [HttpGet("Example/Filter")]
        public IActionResult Filter()
        {
            var noFilterParameter = GetEntityCacheFilterParams(out var filter);
            return Ok(new { noFilterParameter, filter });
        }

        [HttpPost("Example/Message"), MCCTransformXml]
        public IActionResult Message([FromBody] string body) => Ok(ProcessMessageNoThrow(GetRequestXmlObj(body)).response);

        [HttpPost("Example/Entity"), CVMandatoryFields, MCCTransformXml]
        public IActionResult Entity([FromBody] EntityRequest request) => Ok(ProcessMessage(request, typeof(EntityRequest)));
    }

    /// <summary>
    /// The XPaths start at the root element EntityRequest. clientId is not listed; the tests show
    /// it filled from clientGUID when the MCCTransformXml header is sent.
    /// </summary>
    [MandatoryFields("EntityRequest/clientName", "EntityRequest/clientGUID")]
    public class EntityRequest : ProcessingInfoBase
    {
        public string clientName { get; set; }

        public string clientGUID { get; set; }

        public int clientId { get; set; }
    }
}
