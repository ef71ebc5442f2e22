/*
 * The result adds nothing, so only code, mess and IsSuccess() matter to callers.
 */
namespace TorroTro.Response
{
    public class SmzJhxtHzqhhmResult : BsResult
    {
        
    }

    public class SmzJhxtHzqhhmResponse
    {
        public SmzJhxtHzqhhmResult result;
    }
}
