/*
 * Reads the whole request body as text, but only for string parameters. Any other type, such as
 * EntityRequest, falls through to the XML and JSON formatters.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace CV.WebServer.Formatters
{
    /// <summary>
    /// Gives a [FromBody] string parameter the text of an XML or JSON body.
    /// </summary>
    public class RawBodyInputFormatter : InputFormatter
    {
        public RawBodyInputFormatter()
        {
            SupportedMediaTypes.Add("application/xml");
            SupportedMediaTypes.Add("application/json");
        }

        protected override bool CanReadType(Type type) => type == typeof(string);

        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
        {
            // The body can be read here because the middleware in Program rewinds it to position 0
            // first.
            using var reader = new StreamReader(context.HttpContext.Request.Body);
            return await InputFormatterResult.SuccessAsync(await reader.ReadToEndAsync());
        }
    }
}
