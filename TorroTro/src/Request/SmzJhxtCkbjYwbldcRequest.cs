/*
 * Request keyed by the same tkt_uid and qhhm pair as the Chknsr request, routed by bid
 * smz.jhxtCkbjYwbldc.
 */
namespace TorroTro.Request
{
    public class SmzJhxtCkbjYwbldcRequest : BsRequest
    {
        public string tkt_uid; //取号UID 必填
        public string qhhm;//取号号码 必填

        public SmzJhxtCkbjYwbldcRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtCkbjYwbldc";
        }
    }
}
