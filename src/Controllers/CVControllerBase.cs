/*
 * A base MVC controller that resolves logging, session, backend and XML helper services from the
 * service provider and gives derived controllers helpers for reading typed request values.
 * Parameter helpers search the session's parameter collection by name, ignoring case, then fall
 * back to route values and convert the text with CVWebUtil.ConvertToType. When a value is absent
 * they either throw ParameterException or return a caller-supplied default. Header helpers work
 * the same way through the session service's header lookup, and GetConvertCredentials combines
 * them with a database lookup by credentialId. ProcessMessage overloads forward a request to the
 * backend service and turn a nonzero return code into BackendProcessException, while the NoThrow
 * overloads return the code and response as a tuple.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using CV.WebServer.Services;
using ApiMsg;
using CV.WebServer.Handlers;
using Microsoft.AspNetCore.Routing;
using XmlManagedMsg;

namespace CV.WebServer.Controllers
{
    public class CVControllerBase : Controller
    {
        /// <summary>
        /// Stored only when the base context is still null at construction; otherwise this stays
        /// null and the HttpContext property relies on the base value alone.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        protected IWebSessionInfoService WebSessionInfo { get; }
        protected ICVManagedLoggerService Logger { get; }
        protected IBackendProcessorService CommServRef { get; }
        protected IXMLMessageHelperService XmlHelper { get; }

        /// <summary>
        /// Each service comes from GetService, so a service that is not registered leaves its
        /// property null and fails only when first used. The shared handler base is initialized
        /// with the same provider on every construction.
        /// </summary>
        protected CVControllerBase(IServiceProvider provider)
        {
            // We can grab this, but it won't be available until the first call
            //  to an action. Use it as a backup if ControllerBase.HttpContext
            //  property is not available.
            if (base.HttpContext == null)
            {
                _httpContextAccessor = provider.GetService<IHttpContextAccessor>();
            }

            Logger = provider.GetService<ICVManagedLoggerService>();
            WebSessionInfo = provider.GetService<IWebSessionInfoService>();
            CommServRef = provider.GetService<IBackendProcessorService>();
            XmlHelper = provider.GetService<IXMLMessageHelperService>();

            //Initialize shared base
            CV.WebServer.Handlers.CVWebHandlerBase.Initialize(provider);
        }

        /// <summary>
        /// Hides Controller.HttpContext with new, so this fallback applies only to calls made
        /// through this type or a derived one. It prefers the action's context and uses the
        /// accessor captured in the constructor only when that context is null.
        /// </summary>
        public new HttpContext HttpContext => base.HttpContext ?? _httpContextAccessor.HttpContext;

        /// <summary>
        /// Required lookup. The first key that matches the name ignoring case ends the search;
        /// route values are tried only when that search yields nothing. For example, Parameters
        /// {"Id": ""} with route {id = "42"} gives null after the loop, and the route then supplies
        /// "42". Both a missing value and a failed conversion are logged at Error and thrown as
        /// ParameterException, tagged with the caller's member name.
        /// </summary>
        protected T GetConvertParameter<T>(string parameterName, [CallerMemberName] string __lM = "")
        {

            T valConvert = default;
            string tmpValue = null;

            foreach (KeyValuePair<string, StringValues> item in WebSessionInfo.Parameters)
            {
                if (String.Compare(parameterName, item.Key, true) == 0)
                {
                    tmpValue = item.Value.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(tmpValue))
                    {
                        break;
                    }
                    else
                    {
                        // A blank value counts as missing. Breaking here means a later key with
                        // the same name in a different case is never consulted, so the route
                        // values get the next chance.
                        tmpValue = null;
                        break;
                    }
                }
            }

            // "action" and "controller" are excluded so the routing system's own action and
            // controller names are never returned as parameter values.
            if (tmpValue == null && RouteData?.Values != null
                && string.Compare(parameterName, "action", true) != 0
                && string.Compare(parameterName, "controller", true) != 0
                && RouteData.Values.TryGetValue(parameterName, out object val))
            {
                // Route values are URL-decoded, so "a%20b" becomes "a b". A null route value turns
                // into an empty string, which goes on to conversion rather than to the
                // missing-value branch.
                tmpValue = HttpUtility.UrlDecode(val?.ToString() ?? String.Empty);
            }

            if (tmpValue != null)
            {
                try
                {
                    valConvert = CVWebUtil.ConvertToType<T>(tmpValue);
                }
                catch (Exception ex)
                {
                    // The raw value and the target type name go into the log, but only the inner
                    // exception's message is carried into the ParameterException.
                    Logger.Write(Severity.Error, "parameter '" + parameterName + "' error. Unable to convert [" + tmpValue + "] to " + typeof(T).Name + " : " + ex.Message, __lM);
                    throw new ParameterException(ex.Message, __lM);
                }
            }
            else
            {
                var msg = "expected parameter '" + parameterName + "' is empty or not specified.";
                Logger.Write(Severity.Error, msg, __lM);
                throw new ParameterException(msg, __lM);
            }

            return valConvert;
        }

        /// <summary>
        /// String form that forwards to the defaulting overload. A call with two strings binds
        /// here, so the second argument is the default value, not the caller name.
        /// </summary>
        protected string GetConvertParameter(string parameterName, string @default, [CallerMemberName] string __lM = "") => GetConvertParameter<string>(parameterName, @default, __lM);

        protected T GetConvertParameter<T>(string parameterName, T @default, [CallerMemberName] string __lM = "")
        {

            T valConvert = @default;
            string tmpValue = null;

            foreach (KeyValuePair<string, StringValues> item in WebSessionInfo.Parameters)
            {
                if (String.Compare(parameterName, item.Key, true) == 0)
                {
                    tmpValue = item.Value.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(tmpValue))
                    {
                        break;
                    }
                    else
                    {
                        tmpValue = null;
                        break;
                    }
                }
            }


            if (tmpValue == null && RouteData?.Values != null
                && string.Compare(parameterName, "action", true) != 0
                && string.Compare(parameterName, "controller", true) != 0
                && RouteData.Values.TryGetValue(parameterName, out object val))
            {
                tmpValue = HttpUtility.UrlDecode(val?.ToString() ?? String.Empty);
            }

            if (tmpValue != null)
            {
                try
                {
                    valConvert = CVWebUtil.ConvertToType<T>(tmpValue);
                }
                catch (Exception ex)
                {
                    Logger.Write(Severity.Error, "parameter '" + parameterName + "' error. Unable to convert [" + tmpValue + "] to " + typeof(T).Name + " : " + ex.Message, __lM);
                    throw new ParameterException(ex.Message, __lM);
                }
            }
            else
            {
                Logger.Write(Severity.Info, $"parameter '{parameterName}' is not specified. Default value ({@default}) will be used.", __lM);
            }

            return valConvert;
        }
        /// <summary>
        /// Converts a value the caller already holds, with no lookup. Only null counts as absent
        /// here, so an empty or whitespace string is passed to conversion, unlike the lookup
        /// overloads, which treat a blank value as missing.
        /// </summary>
        protected T GetConvertParameter<T>(string parameterName, string parameterValue, T @default, [CallerMemberName] string __lM = "")
        {
            T valConvert = @default;
            if (parameterValue != null)
            {
                try
                {
                    valConvert = CVWebUtil.ConvertToType<T>(parameterValue);
                }
                catch (Exception ex)
                {
                    Logger.Write(Severity.Error, "parameter '" + parameterName + "' error. Unable to convert [" + parameterValue + "] to " + typeof(T).Name + " : " + ex.Message, __lM);
                    throw new ParameterException(ex.Message, __lM);
                }
            }
            else
            {
                Logger.Write(Severity.Info, $"parameter '{parameterName}' is not specified. Default value ({@default}) will be used.", __lM);
            }

            return valConvert;
        }

        /// <summary>
        /// Required header. The value is read through the session service using the HttpContext
        /// property above. Empty or whitespace text is treated as not specified and throws after an
        /// Error log.
        /// </summary>
        protected T GetConvertHeaderValue<T>(string key, [CallerMemberName] string __lM = "")
        {

            T valConvert = default;

            var headerParam = WebSessionInfo.GetWebRequestHeaderValue(HttpContext, key);
            if (!string.IsNullOrWhiteSpace(headerParam))
            {
                try
                {
                    valConvert = CVWebUtil.ConvertToType<T>(headerParam);
                }
                catch (Exception ex)
                {
                    Logger.Write(Severity.Error, "header value '" + key + "' error. Unable to convert [" + headerParam + "] to " + typeof(T).Name + " : " + ex.Message, __lM);
                    throw new ParameterException(ex.Message, __lM);
                }
            }
            else
            {
                var msg = "expected header value '" + key + "' is empty or not specified.";
                Logger.Write(Severity.Error, msg, __lM);
                throw new ParameterException(msg, __lM);
            }

            return valConvert;
        }
        protected string GetConvertHeaderValue(string key, string @default, [CallerMemberName] string __lM = "") => GetConvertHeaderValue<string>(key, @default, __lM);
        protected T GetConvertHeaderValue<T>(string key, T @default, [CallerMemberName] string __lM = "")
        {

            T valConvert = @default;

            var headerParam = WebSessionInfo.GetWebRequestHeaderValue(HttpContext, key);
            if (!string.IsNullOrWhiteSpace(headerParam))
            {
                try
                {
                    valConvert = CVWebUtil.ConvertToType<T>(headerParam);
                }
                catch (Exception ex)
                {
                    Logger.Write(Severity.Error, "header value '" + key + "' error. Unable to convert [" + headerParam + "] to " + typeof(T).Name + " : " + ex.Message, __lM);
                    throw new ParameterException(ex.Message, __lM);
                }
            }
            else
            {
                Logger.Write(Severity.Info, $"header value '{key}' is not specified. Default value ({@default}) will be used.", __lM);
            }

            return valConvert;
        }

        /// <summary>
        /// StringValues converts to a comma-joined string, so ?a=1&amp;a=2 yields "1,2". A new
        /// NameValueCollection compares keys ignoring case, so keys differing only in case collapse
        /// into one, and the last one copied wins.
        /// </summary>
        protected NameValueCollection GetQueryParameters()
        {
            var queryParams = new NameValueCollection();

            foreach (KeyValuePair<string, StringValues> item in WebSessionInfo.Parameters)
            {
                queryParams[item.Key] = Convert.ToString(item.Value);
            }
            return queryParams;
        }


        /// <summary>
        /// Specifies which values are supposed to exist after this call.
        /// </summary>
        [Flags]
        protected enum CredentialsExpectedTokens
        {
            /// <summary>
            /// No tokens expected.
            /// </summary>
            None = 0x00,

            /// <summary>
            /// Login token value expected, not null is returned.
            /// </summary>
            Login = 0x01,

            /// <summary>
            /// Password token value expected, password token will always
            /// be populated if found.
            /// </summary>
            Password = 0x02,

            /// <summary>
            /// Domain value expected; a null domain then throws.
            /// </summary>
            Domain = 0x04,

            /// <summary>
            /// Combines the three flags (value 7), so a null login, password or domain each throws.
            /// </summary>
            All = Login | Password | Domain,
        }

        /// <summary>
        /// Reads the login, password and domain headers, whose names can be overridden, with null
        /// defaults. An optional credentialId header can replace the login and password with stored
        /// credentials. Afterwards, each flag in expected is checked separately.
        /// </summary>
        protected (string login, string password, string domain) GetConvertCredentials(CredentialsExpectedTokens expected,
            string keyLogin = "login",
            string keyPassword = "password",
            string keyDomain = "domainName",
            [CallerMemberName] string __lM = "")
        {
            // We always initialize the header method first ...
            var login = GetConvertHeaderValue<string>(keyLogin, null, __lM);
            var password = GetConvertHeaderValue<string>(keyPassword, null, __lM);
            var domain = GetConvertHeaderValue<string>(keyDomain, null, __lM);
            // int.MinValue marks "not supplied", so a header holding -2147483648 behaves as if
            // absent. A value that does not convert to int throws ParameterException.
            int credentialId = GetConvertHeaderValue<int>("credentialId", int.MinValue, __lM);

            //The API allows getting login header values from creadentialId and user session
            //If credentialId is supplied, override defined login and password
            if (credentialId != Int32.MinValue)
            {
                Guid sessionId = default;
                int uid = default;
                int localeId;
                String timeZoneDn = default;

                // Only uid is used afterwards; the session id and time zone are filled but not
                // read, and the locale is fixed at 0.
                WebSessionInfo.GetLoggedInUserInfo(ref sessionId, ref uid, ref timeZoneDn);
                localeId = 0; //Default

                // On failure, the header values stay in place. On success, login and password are
                // overwritten even with null, while the domain from the header is kept and the
                // stored domain is discarded. For example, header login "x" with a null stored
                // login gives a null login, which then fails a Login expectation with "could not
                // be retrieved".
                if (!(HttpContext.RequestServices.GetService<ICVAuthDbContext>().GetAssocToCMCredentials(credentialId, localeId, uid, out string credentialLoginTmp, out string credentialPasswordTmp, out string credentialDomainTmp)))
                {
                    Logger.Write(Severity.Error, $"user {uid} has no permissions on credentialId {credentialId}; header values [{keyLogin}:{keyPassword}] will be used as credentials.", __lM);
                }
                else
                {
                    login = credentialLoginTmp;
                    password = credentialPasswordTmp;


                    // Logs only whether each value is null, never the value itself.
                    Logger.Write(Severity.Info, $"{(login == null ? string.Empty : "non-")}null login value read from db for credential id {credentialId}.", __lM);

                    Logger.Write(Severity.Info, $"{(password == null ? string.Empty : "non-")}null password value read from db for credential id {credentialId}.", __lM);
                }

            }

            // checks
            if (login == null && (expected & CredentialsExpectedTokens.Login) != 0)
                throw new ParameterException($"Credentials error: expected 'login' value {(credentialId != int.MinValue ? "could not be retrieved" : "not provided")}.", __lM);
            // Checked in the order login, password, domain, so the first missing expected value
            // decides the message. Its wording depends on whether a credentialId was given.
            if (password == null && (expected & CredentialsExpectedTokens.Password) != 0)
                throw new ParameterException($"Credentials error : expected 'password' value {(credentialId != int.MinValue ? "could not be retrieved" : "not provided")}.", __lM);
            if (domain == null && (expected & CredentialsExpectedTokens.Domain) != 0)
                throw new ParameterException($"Credentials error : expected 'domain' value {(credentialId != int.MinValue ? "could not be retrieved" : "not provided")}.", __lM);
            // Values whose flag was not requested may be null in the returned tuple.
            return (login, password, domain);
        }

        /// <summary>
        /// Copies the recognized paging and filter keys into paramValues and returns true only when
        /// none of them is present. "fq" is stored as the raw StringValues; the other keys are
        /// stored as strings. A key present with a blank value still counts as a filter:
        /// GetConvertParameter returns its "" default (unless a route value of that name exists),
        /// and the method returns false.
        /// </summary>
        protected bool GetEntityCacheFilterParams(out Dictionary<string, object> paramValues)
        {

            var noFilterParameter = true;

            paramValues = new Dictionary<string, object>();

            // fq filter query
            StringValues valParam;
            if (WebSessionInfo.Parameters.ContainsKey("fq"))
            {
                if (WebSessionInfo.Parameters.TryGetValue("fq", out valParam))
                {
                    // Storing the StringValues keeps every repeated value, so ?fq=a&fq=b adds a
                    // single entry holding both values.
                    paramValues.Add("fq", valParam);
                    noFilterParameter = false;
                }
            }

            // fl projection
            if (WebSessionInfo.Parameters.ContainsKey("fl"))
            {
                // The existence check uses the collection's own key comparison, while
                // GetConvertParameter matches ignoring case and may also take a route value.
                paramValues.Add("fl", GetConvertParameter("fl", string.Empty));
                noFilterParameter = false;
            }

            // sort
            if (WebSessionInfo.Parameters.ContainsKey("sort"))
            {
                paramValues.Add("sort", GetConvertParameter("sort", string.Empty));
                noFilterParameter = false;
            }

            // start
            if (WebSessionInfo.Parameters.ContainsKey("start"))
            {
                paramValues.Add("start", GetConvertParameter("start", string.Empty));
                noFilterParameter = false;
            }

            // limit
            if (WebSessionInfo.Parameters.ContainsKey("limit"))
            {
                paramValues.Add("limit", GetConvertParameter("limit", string.Empty));
                noFilterParameter = false;
            }

            // hardrefresh
            if (WebSessionInfo.Parameters.ContainsKey("hardRefresh"))
            {
                paramValues.Add("hardRefresh", GetConvertParameter("hardRefresh", string.Empty));
                noFilterParameter = false;
            }


            // paging search
            if (WebSessionInfo.Parameters.ContainsKey("search"))
            {
                paramValues.Add("search", GetConvertParameter("search", string.Empty));
                noFilterParameter = false;
            }

            // fqType
            if (WebSessionInfo.Parameters.ContainsKey("fqType"))
            {
                paramValues.Add("fqType", GetConvertParameter("fqType", string.Empty));
                noFilterParameter = false;
            }

            return noFilterParameter;
        }

        public string GetBaseUrl(HttpContext context)
        {
            return context?.Request?.Scheme + "://" +
                   context?.Request?.Host.ToUriComponent() +
                   context?.Request?.PathBase.ToUriComponent();
        }

        #region *** Passing Messages to the Backend Defaults to Websession Check ***

        /// <summary>
        /// Forwards the request with the caller's member name and line number. A nonzero return
        /// code becomes BackendProcessException, carrying the code and the response encoded for
        /// logging. Unlike the NoThrow overloads, it does not pass the false flag to HandleMessage.
        /// </summary>
        protected ProcessingInfoBase ProcessMessage(ProcessingInfoBase request,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0)
        {
            var (returnCode, response) = CommServRef.HandleMessage(request, userId, localeId, __lM, __lN);
            if (returnCode != 0)
            {
                throw new BackendProcessException(BackendProcessException.ErrorType.InvalidResponse,
                    returnCode, $"Processing error {returnCode}, response : {XMLEncoder.encodeForLogging(response)}", __lM, __lN);
            }

            return response;
        }

        /// <summary>
        /// Same as the first overload, with one expected response type passed to HandleMessage.
        /// </summary>
        protected ProcessingInfoBase ProcessMessage(ProcessingInfoBase request, Type expectedResponse,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0)
        {
            var (returnCode, response) = CommServRef.HandleMessage(request, expectedResponse, userId, localeId, __lM, __lN);

            if (returnCode != 0)
            {
                throw new BackendProcessException(BackendProcessException.ErrorType.InvalidResponse,
                    returnCode, $"Processing error {returnCode}, response : {XMLEncoder.encodeForLogging(response)}", __lM, __lN);
            }

            return response;
        }

        /// <summary>
        /// Same as the first overload, with two acceptable response types passed to HandleMessage.
        /// </summary>
        protected ProcessingInfoBase ProcessMessage(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0)
        {
            var (returnCode, response) = CommServRef.HandleMessage(request, expectedResponse1, expectedResponse2, userId, localeId, __lM, __lN);

            if (returnCode != 0)
            {
                throw new BackendProcessException(BackendProcessException.ErrorType.InvalidResponse,
                    returnCode, $"Processing error {returnCode}, response : {XMLEncoder.encodeForLogging(response)}", __lM,
                    __lN);
            }

            return response;
        }

        /// <summary>
        /// Same as the first overload, with any number of acceptable response types passed as an
        /// array.
        /// </summary>
        protected ProcessingInfoBase ProcessMessage(ProcessingInfoBase request,
            Type[] expectedResponses,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0)
        {
            var (returnCode, response) = CommServRef.HandleMessage(request, expectedResponses, userId, localeId, __lM, __lN);

            if (returnCode != 0)
            {
                throw new BackendProcessException(BackendProcessException.ErrorType.InvalidResponse,
                    returnCode, $"Processing error {returnCode}, response : {XMLEncoder.encodeForLogging(response)}", __lM, __lN);
            }

            return response;
        }
        #endregion

        #region *** Passing Messages to the Backend, no Websession Check, No Exceptions Thrown***

        /// <summary>
        /// Passes false to HandleMessage and returns its tuple unchecked, so the caller must test
        /// returnCode. Exceptions raised inside HandleMessage are not caught here.
        /// </summary>
        protected (int returnCode, ProcessingInfoBase response) ProcessMessageNoThrow(ProcessingInfoBase request,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0) => CommServRef.HandleMessage(request, false, userId, localeId, __lM, __lN);

        protected (int returnCode, ProcessingInfoBase response) ProcessMessageNoThrow(ProcessingInfoBase request, Type expectedResponse,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0) => CommServRef.HandleMessage(request, expectedResponse, false, userId, localeId, __lM, __lN);

        protected (int returnCode, ProcessingInfoBase response) ProcessMessageNoThrow(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0) => CommServRef.HandleMessage(request, expectedResponse1, expectedResponse2, false, userId, localeId, __lM, __lN);

        protected (int returnCode, ProcessingInfoBase response) ProcessMessageNoThrow(ProcessingInfoBase request, Type[] expectedResponses,
            int userId = -1,
            int localeId = -1,
            [CallerMemberName] string __lM = "",
            [CallerLineNumber] int __lN = 0) => CommServRef.HandleMessage(request, expectedResponses, false, userId, localeId, __lM, __lN);


        #endregion

        #region *** XML JSON CONVERT ***
        public enum ContentMessageType
        {
            XML,
            JSON
        }

        /// <summary>
        /// The header is required, so an absent header throws ParameterException. Whichever media
        /// type appears first wins; a missing one becomes int.MaxValue, and a tie falls to XML. For
        /// example, "application/json, application/xml" gives JSON at 0 against XML at 18, so the
        /// result is JSON. "text/plain" leaves both at MaxValue and gives XML.
        /// </summary>
        protected ContentMessageType GetMessageTypeFromHeader(string key)
        {
            string type = GetConvertHeaderValue<string>(key);

            var xmlIndex = type.IndexOf("application/xml", StringComparison.InvariantCultureIgnoreCase);
            var jsonIndex = type.IndexOf("application/json", StringComparison.InvariantCultureIgnoreCase);

            //Handle -1.  The type listed first takes precedence.
            xmlIndex = xmlIndex == -1 ? int.MaxValue : xmlIndex;
            jsonIndex = jsonIndex == -1 ? int.MaxValue : jsonIndex;

            return jsonIndex >= xmlIndex ? ContentMessageType.XML : ContentMessageType.JSON;
        }

        /// <summary>
        /// Returns null for null or empty input. Otherwise the text is normalized to XML and handed
        /// to the XML helper, and the helper's out value is discarded.
        /// </summary>
        protected ProcessingInfoBase GetRequestXmlObj(string reqXML)
        {
            if (!string.IsNullOrEmpty(reqXML))
            {
                reqXML = GetReqXmlString(reqXML);

                return XmlHelper.ConvertToObject(reqXML, out _);
            }

            return null;
        }

        /// <summary>
        /// Reads Content-Type on every call and throws if it is absent. JSON is turned into XML
        /// with Newtonsoft's DeserializeXNode, which needs a single root property, so
        /// {"req":{"a":1}} becomes &lt;req&gt;&lt;a&gt;1&lt;/a&gt;&lt;/req&gt;. Any other type is
        /// returned unchanged.
        /// </summary>
        protected string GetReqXmlString(string reqJson)
        {
            if (!string.IsNullOrEmpty(reqJson))
            {
                if (GetMessageTypeFromHeader("Content-Type") == ContentMessageType.JSON)
                {
                    reqJson = JsonConvert.DeserializeXNode(reqJson).ToString();
                }
                return reqJson;
            }

            return null;
        }
        #endregion


    }
}
