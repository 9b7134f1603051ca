// Replacement of the ApiMsg message library, which is not served anywhere: only the members this
// project calls.
namespace ApiMsg
{
    /// <summary>
    /// The body of an error answer.
    /// </summary>
    public class GenericResp
    {
        public int errorCode { get; set; }

        public string errorMessage { get; set; }
    }
}
