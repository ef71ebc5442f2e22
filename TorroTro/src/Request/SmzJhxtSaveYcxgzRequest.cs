/*
 * Save request with seven plain string fields, covering sfzhm, sjhm, nsrsbh, gznr and the operator
 * values; the constructor sets ver 1.0 and bid smz.jhxtSaveYcxgz, and no field is checked.
 */
namespace TorroTro.Request
{
    public class SmzJhxtSaveYcxgzRequest : BsRequest
    {
          public string xm;

          public string sfzhm; //身份证号

          public string sjhm; //手机号码

          public string gznr; //关注内容

          public string nsrsbh; //纳税人识别号

          public string czyxm; //操作员姓名

          public string czydm; //操作员代码

        public SmzJhxtSaveYcxgzRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtSaveYcxgz";
        }

    }
}
