/*
 * Lookup keyed by nsrsbh; the constructor presets ver 1.0 and bid smz.jhxtGetNsrxxBynsrsbh, which
 * selects the service.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetNsrxxBynsrsbhRequest : BsRequest
    {
        public string nsrsbh;

        public SmzJhxtGetNsrxxBynsrsbhRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetNsrxxBynsrsbh";
        }
    }
}
