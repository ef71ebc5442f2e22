/*
 * Carries rxsfzBdxh and qhhm; rxsfzBdxh has the same name as the field SmzRxsfzBdResult returns,
 * so that value can be passed straight across.
 */
namespace TorroTro.Request
{
    public class SmzJhxtHzqhhmRequest : BsRequest
    {
        public string rxsfzBdxh; //人像比对序号
        public string qhhm; //取号号码

        public SmzJhxtHzqhhmRequest() :base()
        {
            ver = "1.0";
            bid = "smz.jhxtHzqhhm";
        }
    }
}
