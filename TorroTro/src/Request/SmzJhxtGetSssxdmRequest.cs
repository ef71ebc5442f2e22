/*
 * Lookup keyed by bsdt_djxh; the constructor presets ver 1.0 and the routing bid
 * smz.jhxtGetSssxdm.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetSssxdmRequest : BsRequest
    {
        public string bsdt_djxh; //办税单厅登记序号

        public SmzJhxtGetSssxdmRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtGetSssxdm";
        }
    }
}
