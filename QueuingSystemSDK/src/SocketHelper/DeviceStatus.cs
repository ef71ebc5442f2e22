/*
 * Socket work states plus a callback reporting state, result, message and bytes.
 */
namespace SocketHelper
{
    public enum WKSTATE
    {
        CONN = 0,
        SEND = 1,
        READ = 2
    }

    public delegate void DG_CallBack(WKSTATE state, int ret, string msg, byte[] data);
}
