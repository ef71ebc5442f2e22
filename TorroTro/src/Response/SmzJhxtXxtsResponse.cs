/*
 * The result is an empty BsResult subclass, so only code and mess come back.
 */
namespace TorroTro.Response
{
    public class SmzJhxtXxtsResult : BsResult
    {

    }

    public class SmzJhxtXxtsResponse
    {
        public SmzJhxtXxtsResult result; 
    }
}
