/*
 * Calls a service contract method by name, through a channel built from a URL and reflection.
 * ExecuteMethod with a string either calls one endpoint over BasicHttpBinding or, for a
 * comma-separated list, hands the valid addresses to the list overload, which calls the string
 * overload once per address in parallel. ExecuteWSHttpMethod does the same for one address over
 * WSHttpBinding with its default limits. Each call creates and disposes its own factory and
 * channel, so no channel state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace QueuingSystemSDK
{
    /// <summary>
    /// Marked serializable so that the result, including its exception, can be serialized.
    /// </summary>
    [Serializable]
    public class WcfResult
    {
        public int success;
        public string message;
        public System.Exception exception;
    }

    public class WcfHelper
    {
        /// <summary>
        ///       调用WCF服务的方法，带参数
        /// </summary>
        public static object ExecuteWSHttpMethod<T>(string uri, string methodName, params object[] args)
        {
            // Default WSHttpBinding settings, so replies are capped at 65536 bytes, unlike the 20
            // MB limit in ExecuteMethod.
            WSHttpBinding ws = new WSHttpBinding();
            EndpointAddress address = new EndpointAddress(uri);
            using (ChannelFactory<T> factory = new ChannelFactory<T>(ws, address))
            {
                T proxy = factory.CreateChannel();
                using (proxy as IDisposable)
                {
                    // The channel is aborted before rethrowing. Closing a faulted channel during
                    // Dispose can throw and replace the original exception.
                    try
                    {
                        // GetMethod finds the public method by name only: an overloaded name
                        // throws AmbiguousMatchException, and an unknown name gives null, so
                        // Invoke throws NullReferenceException. An error raised by the call
                        // arrives wrapped in TargetInvocationException, and that wrapper is what
                        // gets rethrown.
                        return typeof(T).GetMethod(methodName).Invoke(proxy, args);
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is TimeoutException)
                    {
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is CommunicationException)
                    {
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                    catch(Exception)
                    {
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Calls every URL concurrently and returns once all calls have finished, with the first
        /// URL's result. An exception from any call surfaces as an AggregateException. An empty
        /// list returns null.
        /// </summary>
        public static object ExecuteMethod<T>(List<string> pUrl, string pMethodName, params object[] pParams)
        {
            object[] results = new object[pUrl.Count];
            // Each index writes only its own slot of results, so the parallel writes never
            // overlap.
            System.Threading.Tasks.Parallel.For(0, pUrl.Count, index =>
            {
                // Addresses reaching here contain no comma, so this calls the single-endpoint path
                // and never loops back to this overload.
                results[index] = ExecuteMethod<T>(pUrl[index], pMethodName, pParams);
            });


            // The result at index 0, even when it is null and later slots hold values.
            return results.FirstOrDefault();
        }

        public static object ExecuteMethod<T>(string pUrl, string pMethodName, params object[] pParams)
        {
            // A null or empty address returns null without calling anything.
            if (string.IsNullOrEmpty(pUrl))
            {
                return null;
            }

            if (pUrl.Contains(","))
            {
                List<string> urls = new List<string>();
                foreach (string url in pUrl.Split(",".ToCharArray()))
                {
                    if (!string.IsNullOrEmpty(url) && url.StartsWith("http"))
                    {
                        urls.Add(url);
                    }
                }

                return ExecuteMethod<T>(urls, pMethodName, pParams);
            }


            EndpointAddress address = new EndpointAddress(pUrl);
            BasicHttpBinding ws = new BasicHttpBinding();
            // Accepts replies up to 20971520 bytes (20 × 1024 × 1024). The binding's default is
            // 65536.
            ws.MaxReceivedMessageSize = 20971520;
            using (ChannelFactory<T> factory = new ChannelFactory<T>(ws, address))
            {
                T proxy = factory.CreateChannel();
                using (proxy as IDisposable)
                {
                    try
                    {
                        // Exceptions thrown here reach the caller wrapped, so the caller should
                        // check InnerException for the service or transport error.
                        return typeof(T).GetMethod(pMethodName).Invoke(proxy, pParams);
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is TimeoutException)
                    {
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is CommunicationException)
                    {
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                    catch (Exception)
                    {
                        // Other failures, such as an unknown method name, are rethrown as well.
                        (proxy as ICommunicationObject).Abort();
                        throw;
                    }
                }
            }
        } 

    }
}
