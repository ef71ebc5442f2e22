/*
 * Lookup by bsdt_djxh with rq_q and rq_z; all three are plain strings, so nothing here validates
 * their format.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetYyxxRequest : BsRequest
    {
        public string bsdt_djxh; 
        public string rq_q; 
        public string rq_z; 

        public SmzJhxtGetYyxxRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetYyxx";
        }
    }
}
