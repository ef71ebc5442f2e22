/*
 * Save request keyed by rxsfzBdxh with three contact strings; its bid, smz.saveSmzcjxx, lacks the
 * jhxt segment that the class name carries.
 */
namespace TorroTro.Request
{
    public class SmzJhxtSaveSmzcjxxRequest : BsRequest
    {
        public string rxsfzBdxh; //人像身份证比对序号 人像身份证比对接口返回 必填

        public string lxdh; //联系电话
        public string sjhm; //手机号码
        public string dzyx; //电子邮箱

        public SmzJhxtSaveSmzcjxxRequest():base()
        {
            ver = "1.0";
            bid = "smz.saveSmzcjxx";
        }

    }
}
