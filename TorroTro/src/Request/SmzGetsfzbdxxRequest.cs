/*
 * Request carrying one sfzhm field; the constructor sets ver to 1.0 and bid to smz.getsfzbdxx,
 * which selects the service.
 */
namespace TorroTro.Request
{
    public class SmzGetsfzbdxxRequest : BsRequest
    {
        /** 身份证号 必填 */
        public string sfzhm; //身份证号

        public SmzGetsfzbdxxRequest() : base()
        {
            ver = "1.0";
            bid = "smz.getsfzbdxx";
        }

    }
}
