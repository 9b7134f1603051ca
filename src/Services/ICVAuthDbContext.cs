namespace CV.WebServer.Services
{
    public interface ICVAuthDbContext
    {
        /// <summary>
        /// The stored credential with that id, when the user may use it; false when there is none.
        /// </summary>
        bool GetAssocToCMCredentials(int credentialId, int localeId, int userId, out string login, out string password, out string domain);
    }
}
