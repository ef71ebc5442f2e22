/*
 * The result adds nothing; success is decided by IsSuccess() on code.
 */
namespace TorroTro.Response
{
    public class SmzJhxtSaveBsydjResult : BsResult
    {

    }

    public class SmzJhxtSaveBsydjResponse
    {
        public SmzJhxtSaveBsydjResult result; 
    }
}
