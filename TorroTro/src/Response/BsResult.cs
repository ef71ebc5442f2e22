/*
 * Shared base for result objects: it holds code and mess and decides success from code alone.
 */
using System;

namespace TorroTro.Response
{
    /**
     * 响应外层result通用类
     */
    public class BsResult
    {
        public string code;

        public string mess;

        /// <summary>
        /// Uses an exact string match: "00" or "0" counts as success, while null, "000" or " 0" all
        /// return false.
        /// </summary>
        public bool IsSuccess()
        {
            if ("00".Equals(code) || "0".Equals(code))
            {
                return true;
            }
            return false;
        }
    }
}
