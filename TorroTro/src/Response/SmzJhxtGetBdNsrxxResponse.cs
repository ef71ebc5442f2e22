/*
 * The result returns dataList, a list of SmzJhxtGetBdNsrxx rows; each row uses auto-properties,
 * and index is its only non-string member.
 */
using System.Collections.Generic;

namespace TorroTro.Response
{
    public class SmzJhxtGetBdNsrxx
    {
        /// <summary>
        /// Because this is an int, a row whose payload lacks the key keeps 0 rather than null.
        /// </summary>
        public int index { get; set; }
        public string bcbl { get; set; }
        public string djxh { get; set; }
        public string nsrsbh { get; set; }
        public string nsrmc { get; set; }
        public string tsyjbz { get; set; }
        public string tsyjnr { get; set; }
        public string fsrq { get; set; }
        public string fsr { get; set; }
    }

    public class SmzJhxtGetBdNsrxxResult : BsResult
    {
        /// <summary>
        /// Stays null unless the payload supplies it, so check it before iterating.
        /// </summary>
        public List<SmzJhxtGetBdNsrxx> dataList;
    }

    public class SmzJhxtGetBdNsrxxResponse
    {
        public SmzJhxtGetBdNsrxxResult result; 
    }
}
