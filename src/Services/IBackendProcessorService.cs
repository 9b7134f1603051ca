using System;
using XmlManagedMsg;

namespace CV.WebServer.Services
{
    /// <summary>
    /// Passes messages to the backend. The forms with checkWebSession are the ones that may skip
    /// the web-session check.
    /// </summary>
    public interface IBackendProcessorService
    {
        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type[] expectedResponses, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, bool checkWebSession, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, bool checkWebSession, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2, bool checkWebSession, int userId, int localeId, string method, int line);

        (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type[] expectedResponses, bool checkWebSession, int userId, int localeId, string method, int line);
    }
}
