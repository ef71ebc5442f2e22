/*
 * Carries sjhm together with tkt_uid, the same key used by the Ckbj and SaveBlnsr requests; ver
 * and bid are preset.
 */
namespace TorroTro.Request
{
    public class SmzJhxtSaveSjhmRequest : BsRequest
    {
        /** 手机号码 必填 */
        public string sjhm;

        public string tkt_uid;
        public SmzJhxtSaveSjhmRequest() : base()
        {
            ver = "1.0";
            bid = "smz.jhxtSaveSjhm";
        }
    }
}
