/*
 * An empty subclass of BsResult, reached through the wrapper's result field.
 */
namespace TorroTro.Response
{
    public class JhxtSaveSmzcjxxResult : BsResult
    {

    }

    public class SmzJhxtSaveSmzcjxxResponse
    {
        public JhxtSaveSmzcjxxResult result; 
    }
}
