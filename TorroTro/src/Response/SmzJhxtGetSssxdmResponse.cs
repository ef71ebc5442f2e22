/*
 * The result holds a dataList of JhxtGetSssxdm rows, each pairing sssx_dl_dm and sssx_dl_mc with
 * sssx_dm and sssx_mc plus gdslb, all strings.
 */
using System.Collections.Generic;

namespace TorroTro.Response
{
    public class JhxtGetSssxdm {
        public string gdslb;

        public string sssx_dl_dm;

        public string sssx_dl_mc;

        public string sssx_dm;

        public string sssx_mc;
    }

    public class JhxtGetSssxdmResult : BsResult
    {

        public List<JhxtGetSssxdm> dataList;
    }

    public class SmzJhxtGetSssxdmResponse
    {
        public JhxtGetSssxdmResult result; 
    }
}
