/*
 * Lookup keyed by nsrsbh; ver and bid are preset, so callers fill nsrsbh plus any inherited
 * fields.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetNsrLsbsjlRequest : BsRequest
    {
        public string nsrsbh;

        public SmzJhxtGetNsrLsbsjlRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetNsrLsbsjl";
        }
    }
}
