/*
 * Pairs a request carrying tkt_uid and qhhm with a response type whose result adds nothing to code
 * and mess.
 */
namespace TorroTro.Request
{
    public class SmzJhxtCkbjChknsrRequest : BsRequest
    {
        public string tkt_uid; //取号UID 必填
        public string qhhm;//取号号码 必填

        public SmzJhxtCkbjChknsrRequest():base()
        {
            ver = "1.0";
            bid = "smz.jhxtCkbjChknsr";
        }
    }

    public class SmzJhxtCkbjChknsrResponse 
    {
        /// <summary>
        /// Plain BsResult, so callers learn only success through result.IsSuccess() and the message
        /// text.
        /// </summary>
        public TorroTro.Response.BsResult result;
    }
}
