/*
 * Login request: the constructor sets only bid, so ver keeps its field default, and the five
 * credential and context values travel as properties alongside the inherited uid, sid and kz
 * fields.
 */
namespace TorroTro.Request
{
    /**
    * 叫号系统窗口登陆请求bean
    */
    public class JhjkJhxtCkloginRequest : BsRequest
    {

        public JhjkJhxtCkloginRequest()
        {
            bid = "nsfw.jhjkJhxtCklogin";
        }

        /** 用户名 */
        public string YHM { get; set; }

        /** 密码 */
        public string PWD { get; set; }

        /** 窗口编码 */
        public string CKBM { get; set; }

        /** 办税单厅登记序号 */
        public string BSDT_DJXH { get; set; }

        /** 登录时间 */
        public string DLSJ { get; set; }
    }
}
