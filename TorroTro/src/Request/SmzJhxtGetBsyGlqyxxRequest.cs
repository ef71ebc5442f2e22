/*
 * Lookup keyed only by sfzhm; the constructor fixes ver at 1.0 and bid at smz.jhxtGetBsyGlqyxx.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetBsyGlqyxxRequest : BsRequest
    {
        /** 身份证号 必填 */
        public string sfzhm;

        public SmzJhxtGetBsyGlqyxxRequest() : base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetBsyGlqyxx";
        }
    }
}
