using System ;
using System.Dynamic ;
using System.Text ;
using System.Web ;
using TorroTro .Common ;
using TorroTro .Common .Utils ;
using TorroTro .Request ;
using TorroTro .Response ;
using log4net ;

namespace TorroTro .Client {
	/// <summary>
	/// HTTP客户端（网关）的默认实现
	/// </summary>
	public class BsDefaultClient {
		//网关的URL
		public string serverUrl;

		//logger
		private static ILog logger = LogManager.GetLogger(typeof(BsDefaultClient)) ;

		/// <summary>
		/// 构造方法
		/// </summary>
		/// <param name="strServerUrl">网关的URL </param>
		public BsDefaultClient(string strServerUrl) {
			this.serverUrl = strServerUrl;
		}

		/// <summary>
		/// 处理网关请求
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="request">请求数据</param>
		/// <returns></returns>
		public T execute<T>(BsRequest request) {
			T objBsResponse = default(T);
			string strContent = string.Empty;
			try {
				// The work runs on a pool thread and is awaited with Wait, so any failure arrives
				// as an AggregateException, not the inner exception.
				System.Threading.Tasks.Task.Factory.StartNew(() => 
				{
					//业务申请code
					strContent = strContent + "domain.ywId=" + request.bid;
					//咨询类型
					strContent = strContent + "&domain.parmJson=" + HttpUtils.UrlEncode(JsonUtils.JsonSerializer(request), Encoding.Default);
					logger.DebugFormat("BS Request:{0}", strContent);

					//向平台发出请求
					string strResult = HttpUtils.PostSync(serverUrl, strContent) ;
					// The log keeps at most the first 1024 characters of the reply.
					logger.DebugFormat("BS Response:{0}", string.IsNullOrEmpty(strResult) ? "" : strResult.Substring(0, strResult.Length>1024?1024:strResult.Length)) ;

					//得到返回的数据
					BsResponseMessage message = JsonUtils.JsonDeserialize<BsResponseMessage>(strResult) ;
					//应答JSON数据
					string strJson = message.domain.retJson;
					//返回JSON对象
					objBsResponse = JsonUtils.JsonDeserialize<T>(strJson) ;
				}).Wait();
				return objBsResponse;
			} catch(Exception ex) {
				throw ex;
			}
		}
		
		/// <summary>
		/// 处理网关请求
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="request">请求数据</param>
		/// <returns></returns>
		public T ExecuteDirect<T>(BsRequest request) {
			T objBsResponse = default(T); 
			string strContent = string.Empty;
			try {
				//业务申请code
				System.Threading.Tasks.Task.Factory.StartNew(() => 
				{

					// Field names differ from execute ("ywId"/"parJson" against
					// "domain.ywId"/"domain.parmJson"); the gateway expects each set on its own
					// path.
					strContent = strContent + "ywId=" + request.bid;
					//咨询类型
					strContent = strContent + "&parJson=" + HttpUtils.UrlEncode(JsonUtils.JsonSerializer(request), Encoding.Default);

					logger.Debug("发送请求execute");
					logger.Debug(strContent);
					//向平台发出请求
					string strResult = HttpUtils.PostSync(serverUrl, strContent) ;

					logger.Debug("处理返回值");

					//得到返回的数据
					logger.Debug(strResult) ;

					objBsResponse = JsonUtils.JsonDeserialize<T>(strResult) ;
				}).Wait();
				return objBsResponse;
			} catch(Exception ex) {
				throw ex;
			}
		}
	}
}
