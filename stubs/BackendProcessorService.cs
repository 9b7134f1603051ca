// Stand-in for the backend server, which commands other machines and is not rebuilt here: it
// processes nothing and answers each message with the message itself and return code 0.
using System;
using CV.WebServer.Services;
using XmlManagedMsg;

namespace CV.WebServer.Stubs
{
    public class BackendProcessorService : IBackendProcessorService
    {
        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type[] expectedResponses, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, bool checkWebSession, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse, bool checkWebSession, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type expectedResponse1, Type expectedResponse2, bool checkWebSession, int userId, int localeId, string method, int line) => (0, request);

        public (int returnCode, ProcessingInfoBase response) HandleMessage(ProcessingInfoBase request, Type[] expectedResponses, bool checkWebSession, int userId, int localeId, string method, int line) => (0, request);
    }
}
