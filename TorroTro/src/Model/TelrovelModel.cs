/*
 * Wraps the endpoints of a remote real-name and ticket-calling service, as its error labels show.
 * Every public method builds a BsDefaultClient from the stored apiurl, sends the caller's
 * BsRequest and gets back a response type specific to that endpoint. Many methods then check
 * response.result.code and throw BizException carrying the server's mess unless the code is "00".
 * The others hand back the response unchecked, leaving the code for the caller. The only state
 * shared between calls is apiurl, so the methods can be called in any order.
 */
using System ;
using TorroTro ;
using TorroTro.Client ;
using TorroTro.Common.Exceptions ;
using TorroTro.Request ;
using TorroTro.Response ;

namespace TorroTro .Model {
	/// <summary>
	/// C#开发SDK -- 业务实体类 直接提供访问服务
	/// </summary>
	public class TelrovelModel {
		//访问服务的api url
		public string apiurl;

		/// <summary>
		/// 构造方法
		/// </summary>
		/// <param name="apiurl">系统服务器的url地址</param>
		public TelrovelModel(string apiurl) {
			// The URL is stored as given and read again on every call, so assigning this public
			// field later affects only calls made after the change.
			this.apiurl = apiurl;
		}

		/// <summary>
		/// Sends the face and ID card comparison and throws BizException when the result code is anything but
		/// "00"; the raw result code is kept in the exception's Source so callers can branch on it.
		/// </summary>
		public SmzRxsfzBdResponse CompareFaceWithIdCard(BsRequest request) {
			// A new client is created on every call, and no client instance is kept on the model.
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzRxsfzBdResponse response = client.execute<SmzRxsfzBdResponse>(request);
				// A missing response or result gets a fixed message before the code check below
				// reads result.code.
				if(response == null || response.result == null) {
					throw new BizException("[9.1.1人像身份证比对]接口访问失败");
				}
				if(response.result.code != "00") {
					throw new BizException(response.result.mess) {
						Source = response.result.code
					};
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Any code other than "00" throws BizException, with the server message appended to the
		/// interface label. Source is not set here, so callers get only the text and not the raw
		/// code.
		/// </summary>
		public SmzGetsfzbdxxResponse GetIdCardBindingInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzGetsfzbdxxResponse response = client.execute<SmzGetsfzbdxxResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.1.4根据身份证号码获取绑定及能级信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// No result-code check is done here, so a failed call comes back as a normal return and
		/// the caller must inspect result.code.
		/// </summary>
		public SmzJhxtGetBsyGlqyxxResponse GetAgentLinkedEnterpriseInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtGetBsyGlqyxxResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the raw response; success is not checked, so callers must read result.code
		/// themselves.
		/// </summary>
		public SmzJhxtSaveSjhmResponse SaveMobileNumber(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtSaveSjhmResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the raw response with no code check, like the other save calls.
		/// </summary>
		public SmzJhxtSaveBlnsrResponse SaveTaxpayerHandling(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtSaveBlnsrResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Only the code "00" returns normally; any other code becomes a BizException whose message
		/// is the bracketed label followed by result.mess.
		/// </summary>
		public SmzJhxtHzqhhmResponse ReturnQueueNumber(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtHzqhhmResponse response = client.execute<SmzJhxtHzqhhmResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.1实名制叫号系统-回置取号号码]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Checks the code in the same way as ReturnQueueNumber; a non-"00" reply never reaches the
		/// caller as a value.
		/// </summary>
		public SmzJhxtGetBsyxxByqhhmResponse GetAgentByQueueNumber(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetBsyxxByqhhmResponse response = client.execute<SmzJhxtGetBsyxxByqhhmResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.2实名制叫号系统-根据取号号码获取办税员信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the response without checking the code.
		/// </summary>
		public SmzJhxtGetBdNsrxxResponse GetBoundTaxpayerInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtGetBdNsrxxResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Throws on any code except "00", prefixing the server message with this endpoint's label.
		/// </summary>
		public SmzJhxtGetNsrLsbsjlResponse GetTaxpayerHistoryRecords(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetNsrLsbsjlResponse response = client.execute<SmzJhxtGetNsrLsbsjlResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[ 9.2.5实名制叫号系统-获取历史办税记录]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// A registration that the server rejects with a code other than "00" surfaces as a
		/// BizException rather than as a returned response.
		/// </summary>
		public SmzJhxtSaveBsydjResponse RegisterTaxAgent(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtSaveBsydjResponse response = client.execute<SmzJhxtSaveBsydjResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.6实名制叫号系统-办税员登记]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		public SmzJhxtGetNsrxxBynsrsbhResponse GetTaxpayerInfoByTaxNo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetNsrxxBynsrsbhResponse response = client.execute<SmzJhxtGetNsrxxBynsrsbhResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.7实名制叫号系统-根据税号获取纳税人信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Throws unless the code is "00"; the returned parameters are whatever the typed response
		/// holds.
		/// </summary>
		public SmzJhxtGetXtcsResponse GetSystemParameters(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetXtcsResponse response = client.execute<SmzJhxtGetXtcsResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.8实名制叫号系统-获取系统参数]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		public SmzJhxtGetYyxxResponse GetAppointmentInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetYyxxResponse response = client.execute<SmzJhxtGetYyxxResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.9实名制叫号系统-获取预约信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// A push that the server rejects throws BizException with the label and result.mess.
		/// </summary>
		public SmzJhxtXxtsResponse PushWindowMessage(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtXxtsResponse response = client.execute<SmzJhxtXxtsResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.10实名制叫号系统-窗口消息推送至管理员]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the response unchecked; the caller decides what each result code means.
		/// </summary>
		public SmzJhxtSaveSmzcjxxResponse SaveRealNameCollectionInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtSaveSmzcjxxResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		public SmzJhxtGetSmzcjxxResponse GetRealNameCollectionInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetSmzcjxxResponse response = client.execute<SmzJhxtGetSmzcjxxResponse>(request);
				// Both "00" and "01" count as success. For example, "01" returns the response
				// normally while "02" throws, so callers may still need to tell the two accepted
				// codes apart.
				if(response.result.code != "00" && response.result.code != "01") {
					throw new BizException(string.Format("[9.2.12实名制叫号系统-获取办税员信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Only "00" passes; any other code throws with this endpoint's label.
		/// </summary>
		public SmzJhxtGetSssxdmResponse GetBusinessCodeTable(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				SmzJhxtGetSssxdmResponse response = client.execute<SmzJhxtGetSssxdmResponse>(request);
				if(response.result.code != "00") {
					throw new BizException(string.Format("[9.2.13实名制叫号系统-获取业务代码表信息]接口访问失败：{0}", response.result.mess));
				}
				return response;
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the response without checking the code.
		/// </summary>
		public SmzJhxtSaveYcxgzResponse SaveExceptionInfo(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtSaveYcxgzResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Returns the response without checking the code, leaving success handling to the caller.
		/// </summary>
		public SmzJhxtCkbjChknsrResponse CheckTaxpayer(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtCkbjChknsrResponse>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// Has a single general catch, so BizException and other exceptions leave the method the
		/// same way as in the other methods. The code is not checked.
		/// </summary>
		public SmzJhxtCkbjYwbldcResponse GetHandlingHistoryWindow(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.execute<SmzJhxtCkbjYwbldcResponse>(request);
			} catch(Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// The caller picks the result type T, and the call goes through the client's nsfw method
		/// instead of execute. No result-code check is applied here.
		/// </summary>
		public T ExecuteDirect<T>(BsRequest request) {
			BsDefaultClient client = new BsDefaultClient(apiurl) ;
			try {
				return client.nsfw<T>(request);
			} catch(BizException ex) {
				throw ex;
			} catch(Exception ex) {
				throw ex;
			}
		}
	}
}
