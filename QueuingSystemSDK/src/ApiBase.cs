/*
 * Base for request handlers. A caller first validates input with CheckInParam, where success 0
 * means the parameters are usable. GetBusiness then resolves business_uid from the request's unit
 * and item codes through the center-database mapping. Each step returns an ApiResponse: 1 is used
 * for parameter errors and 2 when the tax unit does not offer the item.
 */
using System;
using System.Collections;
using QueuingSystemSDK.Entity.Center;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 接口基类：先 CheckInParam（success 为 0 时参数合法），再调用各接口自己的方法
    /// </summary>
    public abstract class ApiBase
    {
        /// <summary>
        /// 业务UID，-1 表示未能确定
        /// </summary>
        protected int business_uid = -1;

        /// <summary>
        /// GetBusiness reads unit_code and biz_code from this, so a subclass must return a non-null
        /// request before GetBusiness runs.
        /// </summary>
        public abstract ApiRequest request { get; }

        public abstract ApiResponse CheckInParam(Hashtable hasRequest);

        /// <summary>
        /// 按税务机关与受理事项编码（中心库 CenterBizThings）确定业务UID
        /// </summary>
        public virtual ApiResponse GetBusiness()
        {
            CenterBizThings things = new CenterBizThings().GetModel(request.unit_code, request.biz_code);
            if (things == null)
            {
                // Reset so that a uid resolved by an earlier call is not reused after a failed
                // lookup.
                business_uid = -1;
                return new ApiResponse(2, "当前税务机关不支持办理该业务。");
            }
            business_uid = things.BUSINESS_UID;
            return new ApiResponse(0, "");
        }
    }

    public abstract class ApiRequest
    {
        /// <summary>
        /// 税务机关标识码
        /// </summary>
        public abstract string unit_code { get; set; }
        /// <summary>
        /// 受理事项编码
        /// </summary>
        public abstract string biz_code { get; set; }
    }

    [Serializable]
    public class ApiResponse
    {
        /// <summary>
        /// 0 成功，其他为各接口的错误码
        /// </summary>
        public int success;
        public string message;

        public ApiResponse(int success, string message)
        {
            this.success = success;
            this.message = message;
        }

        /// <summary>
        /// 参数错误应答
        /// </summary>
        public static ApiResponse GetParamErr(string param)
        {
            // For example, GetParamErr("phone") yields success 1 with the parameter-error prefix
            // followed by "phone".
            return new ApiResponse(1, "参数错误：" + param);
        }
    }
}
