/*
 * Replaces entity GUIDs in a message with database ids. Each message gets one connection and one
 * command. The walk over its object graph, done by reflection, only changes that command's $guid
 * value for each GUID it finds. The message is changed in place and returned.
 */
using System;
using System.Collections;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using XmlManagedMsg;

namespace CV.WebServer.Services
{
    public class CVMCCDbContext : ICVMCCDbContext
    {
        private readonly string _connectionString;

        public CVMCCDbContext(IConfiguration configuration)
        {
            _connectionString = configuration.GetConnectionString("CommServ");
        }

        public ProcessingInfoBase ConvertEntityGUIDSToEntityIds(ProcessingInfoBase message)
        {
            // A null message returns null without opening the database.
            if (message == null)
            {
                return null;
            }

            using var connection = new SqliteConnection(_connectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT id FROM Entity WHERE guid = $guid";
            // The parameter is added once here. The recursion only sets its value, so every lookup
            // shares one command.
            command.Parameters.Add("$guid", SqliteType.Text);
            ConvertEntityGUIDs(message, command);
            return message;
        }

        /// <summary>
        /// Walks the node's properties, nested objects and list items included. An unknown GUID
        /// leaves its id as it is.
        /// </summary>
        private static void ConvertEntityGUIDs(object node, SqliteCommand command)
        {
            // A list or other IEnumerable node is walked item by item, and its own properties are
            // skipped.
            if (node is IEnumerable items)
            {
                foreach (var item in items)
                {
                    ConvertEntityGUIDs(item, command);
                }
                return;
            }

            foreach (var property in node.GetType().GetProperties())
            {
                var value = property.GetValue(node);
                // A null or empty GUID is neither looked up nor descended into.
                if (property.Name.EndsWith("GUID") && value is string guid && guid.Length > 0)
                {
                    // [..^4] drops "GUID", so clientGUID maps to clientId. When there is no such
                    // property, the query is not run.
                    var idProperty = node.GetType().GetProperty(property.Name[..^4] + "Id");
                    command.Parameters["$guid"].Value = guid;
                    // SQLite returns integers as long. No matching row gives null, which leaves
                    // the id as sent; the tests expect 5 to stay 5.
                    if (idProperty != null && command.ExecuteScalar() is long id)
                    {
                        // ChangeType narrows the long to the property's type, such as int; a value
                        // outside that range throws.
                        idProperty.SetValue(node, Convert.ChangeType(id, idProperty.PropertyType));
                    }
                }
                else if (value != null && !(value is string) && !value.GetType().IsValueType)
                {
                    ConvertEntityGUIDs(value, command);
                }
            }
        }
    }
}
