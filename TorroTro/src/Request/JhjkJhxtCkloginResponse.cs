/*
 * Login response: it inherits code and mess from the shared BsResult and adds two string
 * properties for the logged-in person.
 */
namespace TorroTro.Request
{
    /**
    * 窗口登陆响应实体
    */
    public class JhjkJhxtCkloginResponse : TorroTro.Response.BsResult
    {

        /**
         * 登陆人员名称
         */
        public string CZRY_MC { get; set; }

        public string CZRY_PIC { get; set; }
    }
}
