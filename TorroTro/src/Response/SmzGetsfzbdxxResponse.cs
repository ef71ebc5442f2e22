/*
 * The result adds only nj to the shared code and mess, and the wrapper exposes it through its
 * result field.
 */
namespace TorroTro.Response
{
    public class SmzGetsfzbdxxResult : BsResult
    {
         public string nj ; //年检状态 如有年检，则返回：已年检；如无年检，则返回：未年检；无年检数据则为空
    }

    public class SmzGetsfzbdxxResponse
    {
        public SmzGetsfzbdxxResult result;
    }
}
