/*
 * The result is empty beyond BsResult, so callers read only code and mess.
 */
namespace TorroTro.Response
{
    public class SmzJhxtSaveSjhmResult : BsResult
    {

    }

    public class SmzJhxtSaveSjhmResponse
    {
        public SmzJhxtSaveSjhmResult result; 
    }
}
