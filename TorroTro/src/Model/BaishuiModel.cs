/*
 * Exposes each remote operation as a typed method over BsDefaultClient. Every call builds a new
 * client for apiurl, sends the request through execute (or through executeV2 or nsfw) and returns
 * the parsed response. Most methods then check the reply: a null response or result, or a
 * result.code other than "00", becomes a BizException whose message carries result.mess. The rest
 * return whatever the client produced, which can be null, and leave result.code to the caller.
 * Failures inside the client, such as network errors, arrive as AggregateException and are
 * rethrown as they are.
 */
using System;
using TorroTro.Request;
using TorroTro.Response;
using TorroTro.Client;

namespace TorroTro.Model
{
    /// <summary>
    /// 调办税服务公共服务平台Model
    /// </summary>
    public class BaishuiModel
    {
        /// <summary>
        /// Base URL given to every BsDefaultClient this model creates; it is read at each call, so
        /// assigning a new value redirects later calls.
        /// </summary>
        public string apiurl;

        public BaishuiModel(string apiurl)
        {
            this.apiurl = apiurl;
        }

        #region 公共接口服务
        /// <summary>
        /// 9.1.1人像身份证比对
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzRxsfzBdResponse SmzRxsfzBd(BsRequest request) 
        {
            // Each method builds its own client holding only this URL, so calls share no client
            // state.
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // T is the concrete response type, so execute parses retJson straight into it, and
                // its result property is what the checks below read.
                SmzRxsfzBdResponse response = client.execute<SmzRxsfzBdResponse>(request);
                // execute yields null when the reply is empty, is not JSON, or carries no usable
                // domain.retJson, so an unusable reply and a reply without result both end on this
                // fixed message.
                if (response == null || response.result == null)
                {
                    throw new Common.Exceptions.BizException("[9.1.1人像身份证比对]接口访问失败");
                }
                if (response.result.code != "00")
                {
                    // Unlike the other checked methods, the message is mess alone and the code
                    // goes into Source. For example, a reply with code "12" and mess "m" throws
                    // BizException("m") with Source "12", so callers can branch on ex.Source.
                    throw new Common.Exceptions.BizException(response?.result?.mess) { Source = response.result.code };  
                }
                // Reached only with code "00"; the response is returned as parsed, with no further
                // check of its fields.
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                // Both catch blocks rethrow the same object, so a BizException from the checks
                // above and any other exception from the client leave this method with their type
                // unchanged.
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 9.1.4根据身份证号码获取绑定及能级信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzGetsfzbdxxResponse SmzGetsfzbdxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzGetsfzbdxxResponse response = client.execute<SmzGetsfzbdxxResponse>(request);
                // A missing response or result gets a fixed message; a code other than "00" is
                // reported separately below with mess appended, so the two failures read
                // differently.
                if (response == null || response.result == null)
                {
                    throw new Common.Exceptions.BizException("[9.1.4根据身份证号码获取绑定及能级信息]接口访问失败");
                }
                if (response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.1.4根据身份证号码获取绑定及能级信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;

            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 9.1.8集合系统-根据经办人证件信息查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetBsyGlqyxxResponse SmzJhxtGetBsyGlqyxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Returned without any check: the caller may receive null for an unusable reply
                // and must test result.code itself.
                return client.execute<SmzJhxtGetBsyGlqyxxResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 9.1.9集合系统-根据经办人证件信息查询数据（可控制下级是否加载）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetBsyGlqyxxV2Result SmzJhxtGetBsyGlqyxxV2(SmzJhxtGetBsyGlqyxxV2Request request)
        {
            // executeV2 requires a T derived from SmzJhxtGetBsyGlqyxxV2Result; here T is that
            // class itself.
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // executeV2 reads the reply without the domain.retJson envelope and yields null
                // when the reply is empty or not a JSON object. No code check follows, so that
                // null reaches the caller.
                return client.executeV2<SmzJhxtGetBsyGlqyxxV2Result>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 9.1.10集合系统-修改与办税员绑定的手机号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtSaveSjhmResponse SmzJhxtSaveSjhm(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Unchecked, like 9.1.8: a null response and codes other than "00" both reach the
                // caller.
                return client.execute<SmzJhxtSaveSjhmResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 9.1.20集合系统-修改绑定纳税人
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtSaveBlnsrResponse SmzJhxtSaveBlnsr(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Unchecked as well; the caller has to handle a null response and read the result
                // code.
                return client.execute<SmzJhxtSaveBlnsrResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 9.2.1实名制叫号系统-回置取号号码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtHzqhhmResponse SmzJhxtHzqhhm(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtHzqhhmResponse response = client.execute<SmzJhxtHzqhhmResponse>(request);
                // A null response, a null result and a code other than "00" share one message. In
                // the first two cases the null mess is formatted as an empty string, so the text
                // ends at the colon.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.1实名制叫号系统-回置取号号码]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  9.2.2实名制叫号系统-根据取号号码获取办税员信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetBsyxxByqhhmResponse SmzJhxtGetBsyxxByqhhm(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetBsyxxByqhhmResponse response = client.execute<SmzJhxtGetBsyxxByqhhmResponse>(request);
                // Same combined test as 9.2.1: only code "00" returns a response.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.2实名制叫号系统-根据取号号码获取办税员信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  9.2.3实名制叫号系统-获取绑定纳税人信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetBdNsrxxResponse SmzJhxtGetBdNsrxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                 // Returned unchecked; null and failure codes reach the caller.
                 return client.execute<SmzJhxtGetBdNsrxxResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  9.2.5实名制叫号系统-获取历史办税记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetNsrLsbsjlResponse SmzJhxtGetNsrLsbsjl(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetNsrLsbsjlResponse response =  client.execute<SmzJhxtGetNsrLsbsjlResponse>(request);
                // Only "00" passes; any other code, or a missing response or result, throws with
                // mess appended.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[ 9.2.5实名制叫号系统-获取历史办税记录]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///   9.2.6实名制叫号系统-办税员登记
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtSaveBsydjResponse SmzJhxtSaveBsydj(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtSaveBsydjResponse response = client.execute<SmzJhxtSaveBsydjResponse>(request);
                // Same "00"-only test as the other checked 9.2 methods.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.6实名制叫号系统-办税员登记]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///    9.2.7实名制叫号系统-根据税号获取纳税人信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetNsrxxBynsrsbhResponse SmzJhxtGetNsrxxBynsrsbh(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetNsrxxBynsrsbhResponse response = client.execute<SmzJhxtGetNsrxxBynsrsbhResponse>(request);
                // Throws unless a result with code "00" came back.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.7实名制叫号系统-根据税号获取纳税人信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///    9.2.8实名制叫号系统-获取系统参数
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetXtcsResponse SmzJhxtGetXtcs(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetXtcsResponse response = client.execute<SmzJhxtGetXtcsResponse>(request);
                // Throws unless result.code is "00"; mess, when present, ends the message.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.8实名制叫号系统-获取系统参数]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///    9.2.9实名制叫号系统-获取预约信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetYyxxResponse SmzJhxtGetYyxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetYyxxResponse response = client.execute<SmzJhxtGetYyxxResponse>(request);
                // Same "00"-only test; a missing response leaves the message ending at the colon.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.9实名制叫号系统-获取预约信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///   9.2.10实名制叫号系统-窗口消息推送至管理员
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtXxtsResponse SmzJhxtXxts(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtXxtsResponse response = client.execute<SmzJhxtXxtsResponse>(request);
                // Throws unless result.code is "00".
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.10实名制叫号系统-窗口消息推送至管理员]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///  9.2.11实名制叫号系统-保存实名制测录入信息
        /// </summary>
        /// <param name="request"></param>
        public SmzJhxtSaveSmzcjxxResponse SmzSaveSmzcjxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Returned unchecked; the caller must test for null and read result.code.
                return client.execute<SmzJhxtSaveSmzcjxxResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        ///  9.2.12实名制叫号系统-获取办税员信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetSmzcjxxResponse SmzGetSmzcjxx(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetSmzcjxxResponse response = client.execute<SmzJhxtGetSmzcjxxResponse>(request);
                // && binds tighter than ||, so this throws when the response or result is null, or
                // when the code is neither "00" nor "01". A reply with code "01" is returned to
                // the caller, while "02" throws.
                if (response == null || response.result == null || response.result.code != "00" && response.result.code != "01")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.12实名制叫号系统-获取办税员信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  9.2.13实名制叫号系统-获取业务代码表信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SmzJhxtGetSssxdmResponse SmzJhxtGetSssxdm(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                SmzJhxtGetSssxdmResponse response = client.execute<SmzJhxtGetSssxdmResponse>(request);
                // Only code "00" passes this check.
                if (response == null || response.result == null || response.result.code != "00")
                {
                    throw new Common.Exceptions.BizException(string.Format("[9.2.13实名制叫号系统-获取业务代码表信息]接口访问失败：{0}", response?.result?.mess));
                }
                return response;
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        ///  9.2.14实名制叫号系统-异常信息保存到服务器
        /// </summary>
        /// <param name="request"></param>
        public SmzJhxtSaveYcxgzResponse SmzJhxtSaveYcxgz(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Returned unchecked, so a failed call reaches the caller either as a response
                // whose code it must inspect or as null.
                return client.execute<SmzJhxtSaveYcxgzResponse>(request);

            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        ///  9.2.15实名制叫号系统-查看排队出号纳税人相关信息
        /// </summary>
        /// <param name="request"></param>
        public SmzJhxtCkbjChknsrResponse SmzJhxtCkbjChknsr(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
               // No result check; the caller gets whatever execute parsed, including null.
               return client.execute<SmzJhxtCkbjChknsrResponse>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  9.2.16实名制叫号系统-查看办理历史对窗
        /// </summary>
        /// <param name="request"></param>
        public SmzJhxtCkbjYwbldcResponse SmzJhxtCkbjYwbldc(BsRequest request)
        {
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Only Exception is caught here, which also covers BizException, so the behaviour
                // matches the methods that have two catch blocks.
                return  client.execute<SmzJhxtCkbjYwbldcResponse>(request);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region NSFW
        /// <summary>
        ///  nsfw
        /// </summary>
        /// <param name="request"></param>
        public T nsfw<T>(BsRequest request)
        {
            // A new client per call, as elsewhere; apiurl must point at a server that accepts the
            // ywId/parJson form that BsDefaultClient.nsfw sends.
            BsDefaultClient client = new BsDefaultClient(apiurl);
            try
            {
                // Passes the caller's T on to BsDefaultClient.nsfw, which sends ywId and parJson
                // fields instead of the domain-prefixed ones and parses the reply directly as T
                // with no envelope; no result check is made.
                return client.nsfw<T>(request);
            }
            catch (Common.Exceptions.BizException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion
    }
}
