/*
 * The result adds sjhm, dljgbz and a group of evaluation strings; the result class name drops the
 * Smz prefix, while the wrapper class keeps it.
 */
namespace TorroTro.Response
{
    public class JhxtGetSmzcjxxResult : BsResult
    {
        public string sjhm ; //手机号码
        public string dljgbz; //代理机构标志 0是自然人  1是代理机构
        
        //本次服务评价信息
        public string zcpf;
        public string pjdf;
        public string glqydf;
        public string qtdf;
        public string zhdf;
        public string bz;
        public string sfwxgz;
    }

    public class SmzJhxtGetSmzcjxxResponse
    {
        public JhxtGetSmzcjxxResult result; 
    }
}
