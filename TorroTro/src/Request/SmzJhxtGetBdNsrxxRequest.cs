/*
 * Request with a single sfzhm field; the constructor presets ver 1.0 and the routing bid
 * smz.jhxtGetBdNsrxx.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetBdNsrxxRequest : BsRequest
    {
        public string sfzhm; //身份证号 必填

        public SmzJhxtGetBdNsrxxRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetBdNsrxx";
        }

    }
}
