/*
 * The result adds tsxx as a property beside the inherited code and mess fields.
 */
namespace TorroTro.Response
{
    public class SmzJhxtSaveBlnsrResult : BsResult
    {
        /** 提示信息 */
        public string tsxx { get; set; } //提示信息
    }

    public class SmzJhxtSaveBlnsrResponse
    {
        public SmzJhxtSaveBlnsrResult result; 
    }
}
