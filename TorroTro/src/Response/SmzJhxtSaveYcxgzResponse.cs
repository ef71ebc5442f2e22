/*
 * The result adds no fields; callers check IsSuccess() and read mess.
 */
namespace TorroTro.Response
{
    public class SmzJhxtSaveYcxgzResult : BsResult
    {
        
    }

    public class SmzJhxtSaveYcxgzResponse
    {
        public SmzJhxtSaveYcxgzResult result; 
    }
}
