/*
 * Looks up one stored credential in the CommServ SQLite database, opening a new connection for
 * each call.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;

namespace CV.WebServer.Services
{
    public class CVAuthDbContext : ICVAuthDbContext
    {
        private readonly string _connectionString;

        public CVAuthDbContext(IConfiguration configuration)
        {
            _connectionString = configuration.GetConnectionString("CommServ");
        }

        public bool GetAssocToCMCredentials(int credentialId, int localeId, int userId, out string login, out string password, out string domain)
        {
            // The outs are cleared first, so a caller sees nulls whenever false is returned.
            login = password = domain = null;

            using var connection = new SqliteConnection(_connectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            // A credential that exists but belongs to another user matches no row. The tests then
            // get the login from the header instead.
            command.CommandText = "SELECT login, password, domain FROM Credential WHERE id = $id AND userId = $userId";
            command.Parameters.AddWithValue("$id", credentialId);
            command.Parameters.AddWithValue("$userId", userId);
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                return false;
            }

            // A NULL column comes back as DBNull, which the as-cast turns into null.
            login = reader[0] as string;
            password = reader[1] as string;
            domain = reader[2] as string;
            return true;
        }
    }
}
