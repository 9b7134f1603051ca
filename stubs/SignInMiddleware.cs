// Stand-in for the sign-in service, which is not rebuilt here: the Authtoken header is looked up in
// the stand-in database's Session table, and a known token signs the request in with the claims
// sessionId, userId and timeZone. No token or an unknown one leaves the request anonymous.
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;

namespace CV.WebServer.Stubs
{
    public class SignInMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly string _connectionString;

        public SignInMiddleware(RequestDelegate next, IConfiguration configuration)
        {
            _next = next;
            _connectionString = configuration.GetConnectionString("CommServ");
        }

        public async Task InvokeAsync(HttpContext context)
        {
            string token = context.Request.Headers["Authtoken"];
            if (!string.IsNullOrEmpty(token))
            {
                using var connection = new SqliteConnection(_connectionString);
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT sessionId, userId, timeZone FROM Session WHERE token = $token";
                command.Parameters.AddWithValue("$token", token);
                using var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    var claims = Enumerable.Range(0, reader.FieldCount).Select(i => new Claim(reader.GetName(i), Convert.ToString(reader[i])));
                    context.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Authtoken"));
                }
            }

            await _next(context);
        }
    }
}
