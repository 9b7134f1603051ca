using System;
using Microsoft.AspNetCore.Http;

namespace CV.WebServer.Services
{
    public interface IWebSessionInfoService
    {
        /// <summary>
        /// The current request's query parameters.
        /// </summary>
        IQueryCollection Parameters { get; }

        /// <summary>
        /// The header's value, or null when the request has no such header.
        /// </summary>
        string GetWebRequestHeaderValue(HttpContext context, string key);

        /// <summary>
        /// Fills the values of the signed-in user; leaves them as they are when nobody is signed in.
        /// </summary>
        void GetLoggedInUserInfo(ref Guid sessionId, ref int userId, ref string timeZone);
    }
}
