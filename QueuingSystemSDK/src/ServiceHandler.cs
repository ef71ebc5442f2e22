/*
 * Delegate type for invoking a named method at a URI with arguments.
 */
namespace QueuingSystemSDK
{
    public delegate object WcfHandler(string uri, string methodName, params object[] args);
}
