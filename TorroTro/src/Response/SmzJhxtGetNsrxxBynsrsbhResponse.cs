/*
 * Single-record result: nine string fields sit directly on the result beside code and mess, with
 * no list, and the wrapper exposes them through its result field.
 */
namespace TorroTro.Response
{
    public class SmzJhxtGetNsrxxBynsrsbhResult : BsResult
    {
        public string nsrsbh;
        public string nsrmc;
        public string nsrzt;
        public string swjgmc;
        public string frxm;
        public string frzjhm;
        public string cwfzr;
        public string cwfzrzjhm;
        public string glyxm;
    }

    public class SmzJhxtGetNsrxxBynsrsbhResponse
    {
        public SmzJhxtGetNsrxxBynsrsbhResult result; 
    }
}
