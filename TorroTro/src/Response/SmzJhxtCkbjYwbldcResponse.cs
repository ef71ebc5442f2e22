/*
 * The result carries window instructions as strings (sfwin, winurl, cstime, winwidth and
 * winheight), so any numeric use needs parsing by the caller.
 */
namespace TorroTro.Response
{
    public class SmzJhxtCkbjYwbldcResult : BsResult
    {
        public string sfwin; //是否调用窗口 0不调用 1调用
        public string winurl;//跳转的地址
        public string cstime;//超时时间，单位秒
        public string winwidth;
        public string winheight;
    }

    public class SmzJhxtCkbjYwbldcResponse
    {
        public SmzJhxtCkbjYwbldcResult result; 
    }
}
