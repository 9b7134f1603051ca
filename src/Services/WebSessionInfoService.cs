/*
 * Reads request data through IHttpContextAccessor, so one singleton can serve every request. Query
 * parameters and sign-in claims come from the current request. Headers come from the context that
 * is passed in.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace CV.WebServer.Services
{
    public class WebSessionInfoService : IWebSessionInfoService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public WebSessionInfoService(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public IQueryCollection Parameters => _httpContextAccessor.HttpContext.Request.Query;

        /// <summary>
        /// The StringValues converts to a string: several values are joined by commas, and a
        /// missing header gives null.
        /// </summary>
        public string GetWebRequestHeaderValue(HttpContext context, string key) => context.Request.Headers[key];

        /// <summary>
        /// Reads the claims sessionId, userId and timeZone of the signed-in user.
        /// </summary>
        public void GetLoggedInUserInfo(ref Guid sessionId, ref int userId, ref string timeZone)
        {
            var user = _httpContextAccessor.HttpContext?.User;
            // Anonymous requests, and calls made outside a request, keep the caller's values.
            if (user?.Identity?.IsAuthenticated != true)
            {
                return;
            }

            // Once signed in, sessionId and userId must be present and parse, or this throws. A
            // missing timeZone becomes null.
            sessionId = Guid.Parse(user.FindFirst("sessionId").Value);
            userId = int.Parse(user.FindFirst("userId").Value);
            timeZone = user.FindFirst("timeZone")?.Value;
        }
    }
}
