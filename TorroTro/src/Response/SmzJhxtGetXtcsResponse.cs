/*
 * The result lists csbm and csz pairs; no map is built here, so a lookup means scanning dataList
 * for a matching csbm.
 */
using System.Collections.Generic;

namespace TorroTro.Response
{
    public class JhxtGetXtcs
    {
        public string csbm;//参数编码

        public string csz; //参数值
    }

    public class SmzJhxtGetXtcsResult : BsResult
    {
        public List<JhxtGetXtcs> dataList;
    }

    public class SmzJhxtGetXtcsResponse
    {
        public SmzJhxtGetXtcsResult result; 
    }
}
