/*
 * Extends webHttp so that POST operations with a wrapped request body are read by a custom
 * formatter, while every other operation keeps the base formatter. The formatter loads the JSON
 * body as XML, finds the child element named after each parameter, and deserializes that element
 * alone with DataContractJsonSerializer into the parameter's slot. The custom formatter serves
 * requests only; its SerializeReply throws.
 */
using System;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml.Linq;

namespace QueuingSystemService
{
    /// <summary>
    /// JsonService 的 webHttp 行为：包装的 JSON POST 请求体按参数名读出各参数
    /// （Mono 的 WCF 读不了两个及以上参数的包装请求体）
    /// </summary>
    public class WrappedJsonBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (invoke == null || invoke.Method != "POST" || invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest)
            {
                return base.GetRequestDispatchFormatter(operationDescription, endpoint);
            }
            return new WrappedJsonFormatter(operationDescription.Messages[0].Body.Parts);
        }

        private class WrappedJsonFormatter : IDispatchMessageFormatter
        {
            private readonly MessagePartDescriptionCollection parts;

            public WrappedJsonFormatter(MessagePartDescriptionCollection parts)
            {
                this.parts = parts;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                // WCF's JSON reader exposes the body as XML whose root has one child per member,
                // so {"a":1,"b":"x"} gives elements a and b.
                XElement body = XElement.Load(message.GetReaderAtBodyContents());
                foreach (var part in parts)
                {
                    XElement value = body.Element(part.Name);
                    if (value != null)
                    {
                        // Renaming the element to root makes it read as a whole JSON document,
                        // which DataContractJsonSerializer expects by default. A parameter absent
                        // from the body keeps whatever value the array already holds.
                        value.Name = "root";
                        parameters[part.Index] = new DataContractJsonSerializer(part.Type).ReadObject(value.CreateReader());
                    }
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                throw new NotSupportedException();
            }
        }
    }
}
