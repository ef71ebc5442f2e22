/*
 * Save request carrying tkt_uid plus a list of SmzJhxtSaveBlnsr entries, each holding djxh, nsrsbh
 * and nsrmc; the constructor presets ver and bid.
 */
using System.Collections.Generic;

namespace TorroTro.Request
{
    public class SmzJhxtSaveBlnsrRequest : BsRequest
    {
        public string tkt_uid; //取号UID 必填
        /// <summary>
        /// The constructor never creates this list, so it stays null until the caller assigns one.
        /// </summary>
        public List<SmzJhxtSaveBlnsr> datalist;

        public SmzJhxtSaveBlnsrRequest() :base()
        {
            ver = "1.0";
            bid = "smz.jhxtSaveBlnsr";
        }

    }

    public class SmzJhxtSaveBlnsr
    {
        public string djxh;
        public string nsrsbh;
        public string nsrmc;
    }
}
