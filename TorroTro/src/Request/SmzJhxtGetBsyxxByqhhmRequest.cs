/*
 * Lookup keyed only by qhhm; the constructor fixes ver at 1.0 and the routing bid
 * smz.jhxtGetBsyxxByqhhm.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetBsyxxByqhhmRequest : BsRequest
    {
        public string qhhm; //取号号码

        public SmzJhxtGetBsyxxByqhhmRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetBsyxxByqhhm";
        }
    }
}
