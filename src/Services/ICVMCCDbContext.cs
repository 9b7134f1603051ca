using XmlManagedMsg;

namespace CV.WebServer.Services
{
    public interface ICVMCCDbContext
    {
        /// <summary>
        /// Sets each xxxId property beside a filled xxxGUID property to the id of that entity.
        /// </summary>
        ProcessingInfoBase ConvertEntityGUIDSToEntityIds(ProcessingInfoBase message);
    }
}
