/*
 * Message request: six strings identify the window, operator and taxpayer and carry xxnr; the
 * constructor presets ver 1.0 and bid smz.jhxtXxts.
 */
namespace TorroTro.Request
{
    public class SmzJhxtXxtsRequest : BsRequest
    {
        public string ckbm; //窗口编码

        public string czyxm; //操作员姓名

        public string czydm; //操作员代码

        public string nsrsbh; //纳税人识别号

        public string nsrmc; //纳税人名称

        public string xxnr; //消息内容

        public SmzJhxtXxtsRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtXxts";
        }

    }
}
