/*
 * Save request binding sfzhm, nsrsbh and sflbdm under bid smz.jhxtSaveBsydj; nothing here checks
 * that they are set.
 */
namespace TorroTro.Request
{
    public class SmzJhxtSaveBsydjRequest : BsRequest
    {
        public string sfzhm; //身份证号 必填

        public string nsrsbh; //纳税人识别号 必填

        public string sflbdm; //身份类别代码 必填

        public SmzJhxtSaveBsydjRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtSaveBsydj";
        }

    }
}
