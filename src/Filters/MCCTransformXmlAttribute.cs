using CV.WebServer.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using System;
using System.Linq;
using XmlManagedMsg;

namespace CV.WebServer.Filters
{
    public class MCCTransformXmlAttribute : ActionFilterAttribute
    {

        public MCCTransformXmlAttribute()
        {
        }

        /// <summary>
        /// Only acts when the MCCTransformXml header parses as true. The [FromBody] argument's
        /// entity GUIDs are then replaced by entity IDs before the action runs; a conversion that
        /// fails is logged and fails the request, so the action never runs on the GUIDs.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            bool transformXml;
            ICVManagedLoggerService logger = context.HttpContext.RequestServices.GetService<ICVManagedLoggerService>();

            try
            {
                //Check this is an MCC request by looking at the header
                if (context.HttpContext.Request.Headers.TryGetValue("MCCTransformXml", out StringValues headerValue)
                    && bool.TryParse(headerValue, out transformXml)
                    && transformXml)
                {
                    //Only applied for entities.  Assume that the first parameter with FromBody attribute is the request from this assumption.
                    if (context.ActionDescriptor is ControllerActionDescriptor actionDescriptor)
                    {
                        var requestBodyParameter = actionDescriptor.MethodInfo.GetParameters().Where(a => a.GetCustomAttributes(true).Any(p => p.GetType() == typeof(FromBodyAttribute)))?.FirstOrDefault()?.Name ?? string.Empty;

                        if (string.IsNullOrEmpty(requestBodyParameter))
                        {
                            logger.Write(Severity.Warning, "MCCTransformXmlAttribute was invoked but there was no parameter that has [FromBody] attribute. Not transforming anything.");
                            
                            goto ExitFilter;
                        }

                        object requestBody = context.ActionArguments.ContainsKey(requestBodyParameter) ? context.ActionArguments[requestBodyParameter] : null;

                        if (requestBody == null)
                            goto ExitFilter;

                        var dbContext = context.HttpContext.RequestServices.GetService<ICVMCCDbContext>();

                        // A bound object is converted and put back in ActionArguments. A string
                        // body is decoded as XML, converted, and re-encoded as XML so the action
                        // still receives a string.
                        if (requestBody is ProcessingInfoBase processInfo)
                        {
                            processInfo = dbContext.ConvertEntityGUIDSToEntityIds(processInfo);
                            context.ActionArguments[requestBodyParameter] = processInfo;
                        }
                        //XML only
                        else if (requestBody is string xmlRequest)
                        {
                            // If the XML does not decode to a ProcessingInfoBase, the as-cast
                            // yields null and that null is what gets converted.
                            var processInfoGUIDS = XMLDecoder.ReadXml(xmlRequest) as ProcessingInfoBase;
                            var processInfoIDs = dbContext.ConvertEntityGUIDSToEntityIds(processInfoGUIDS);

                            context.ActionArguments[requestBodyParameter] = XMLEncoder.encode(processInfoIDs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Write(Severity.Error, ex);
                throw;
            }

        ExitFilter:

            base.OnActionExecuting(context);
        }

        public override void OnActionExecuted(ActionExecutedContext context)
        {
            base.OnActionExecuted(context);
        }
    }
}
