/*
 * Request keyed by swjgdm; the constructor omits an explicit base() call, which changes nothing
 * because the parameterless base constructor runs anyway.
 */
namespace TorroTro.Request
{
    public class SmzJhxtGetXtcsRequest : BsRequest
    {
        /** 税务机关代码 必填 */
        public string swjgdm;

        public SmzJhxtGetXtcsRequest()
        {
            ver = "1.0";
            bid = "smz.jhxtGetXtcs";
        }
    }
}
