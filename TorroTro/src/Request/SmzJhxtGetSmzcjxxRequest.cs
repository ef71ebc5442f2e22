/*
 * Request keyed by sfzhm whose bid is smz.getSmzcjxx, without the jhxt segment the class name
 * carries.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetSmzcjxxRequest : BsRequest
    {
        public string sfzhm; //身份证号 必填

        public SmzJhxtGetSmzcjxxRequest():base()
        {
            ver = "1.0";
            bid = "smz.getSmzcjxx";
        }

    }
}
