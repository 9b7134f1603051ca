/*
 * Action filter that runs before an action. It finds the first parameter marked [FromBody], reads
 * the xPaths list from a MandatoryFields attribute on the bound argument's type, and checks each
 * path against the request as XML. The XML is the raw body stored in HttpContext.Items when the
 * stored type is XML, or the bound object re-encoded when it is JSON. If any path selects no node,
 * or the bound argument is null, the filter sets status 400 and a GenericResp result, which keeps
 * the action from running. Exceptions are logged and the request proceeds.
 */
using CV.WebServer.Extensions;
using CV.WebServer.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using XmlManagedMsg;

namespace CV.WebServer.Filters
{
    /// <summary>
    /// Validates Http request body contains following mandatory field
    /// </summary>
    public class CVMandatoryFieldsAttribute : ActionFilterAttribute
    {

        public CVMandatoryFieldsAttribute()
        {
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            // Resolved per request from the request's service scope.
            ICVManagedLoggerService logger = context.HttpContext.RequestServices.GetService<ICVManagedLoggerService>();

            StringBuilder missingFields = new StringBuilder("");

            try
            {
                //This only applies to API controller
                if (context.ActionDescriptor is ControllerActionDescriptor actionDescriptor)
                {
                    // Takes the first [FromBody] parameter in declaration order. The exact type
                    // comparison means a subclass of FromBodyAttribute is not recognized.
                    var requestBodyParameter = actionDescriptor.MethodInfo.GetParameters().Where(a => a.GetCustomAttributes(true).Any(p => p.GetType() == typeof(FromBodyAttribute)))?.FirstOrDefault()?.Name ?? string.Empty;

                    //Pre check of the input parameters
                    if (string.IsNullOrEmpty(requestBodyParameter))
                    {
                        logger.Write(Severity.Warning, "CVMandatoryFieldsAttribute was invoked but there was no parameter that has [FromBody] attribute.");
                        goto ExitFilter;
                    }

                    object requestBody = context.ActionArguments.ContainsKey(requestBodyParameter) ? context.ActionArguments[requestBodyParameter] : null;

                    // A missing or null argument reaches ErrorExit while missingFields is still
                    // empty, so the 400 response carries an empty errorMessage.
                    if (requestBody == null)
                        goto ErrorExit;

                    // Looks on the argument's runtime type, including inherited attributes. With
                    // no MandatoryFields attribute the result is null and the request passes
                    // unchecked.
                    var requiredFields = requestBody.GetType().GetAttributeValue((MandatoryFields attr) => attr.xPaths);

                    if (requiredFields == null)
                    {
                        goto ExitFilter;
                    }
                    // Get the body content
                    string bodyFromContext = context.HttpContext.Items[CVWebUtil.RequestBodyStr_Key] as string;
                    CVWebUtil.RequestBodyType? bodyTypeFromContext = context.HttpContext.Items[CVWebUtil.RequestBodyType_Key] as CVWebUtil.RequestBodyType?;

                    string request = "";

                    if (bodyTypeFromContext.HasValue)
                    {
                        switch (bodyTypeFromContext)
                        {
                            case CVWebUtil.RequestBodyType.XML:

                                request = bodyFromContext;
                                break;

                            case CVWebUtil.RequestBodyType.JSON:

                                // The bound object is re-encoded rather than the raw JSON being
                                // parsed, so the paths must be written against the object's XML
                                // form.
                                request = XMLEncoder.encode(requestBody);
                                break;

                            default:

                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(request))
                    {
                        missingFields = new StringBuilder("The following data is missing from the input: ");
                        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                        // Malformed XML throws here; the outer handler logs it and the action
                        // still runs.
                        xmlDoc.LoadXml(request);

                        var allFieldsPresent = true;

                        foreach (var reqField in requiredFields)
                        {
                            // Each path is evaluated against the whole document. For example,
                            // paths {"/Req/id"} checked against a body without that node produce
                            // "The following data is missing from the input: [/Req/id] ".
                            var element = xmlDoc.SelectSingleNode(reqField);

                            if (element == null)
                            {
                                allFieldsPresent = false;
                                missingFields.Append("[" + reqField + "] ");

                                logger.Write(Severity.Error, reqField + " data is missing in the input xml/json");
                            }

                        }

                        //No missing field
                        if (allFieldsPresent)
                        {
                            goto ExitFilter;
                        }
                        else
                        {
                            goto ErrorExit;
                        }

                    }
                    else
                    {
                        missingFields = new StringBuilder("Request body cannot be empty");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Write(Severity.Error, ex);
            }

        // No Error
        ExitFilter:

            base.OnActionExecuting(context);
            return;

        //Missing data, return Error result
        ErrorExit:

            context.HttpContext.Response.StatusCode = 400;
            // Assigning Result short-circuits the action, and the client receives errorCode -1
            // with the collected text.
            context.Result = new ObjectResult(new ApiMsg.GenericResp() { errorCode = -1, errorMessage = missingFields.ToString() });
        }

        public override void OnActionExecuted(ActionExecutedContext context)
        {
            base.OnActionExecuted(context);
        }

    }
}
