/*
 * Dispatches a WebSocket command by reflection to the public static method of the given type whose
 * name equals the command, passing session and message. A null command looks up the empty name,
 * and an unknown name throws MissingMethodException.
 */
using SuperWebSocket;
using System;
using System.Reflection;

namespace QueuingSystemService
{
    public static class Utils
    {
        /// <summary>
        /// 调用指令类型中与指令同名的公共静态方法：method(WebSocketSession session, WsMessage message)
        /// </summary>
        public static void InvokeCommand(Type type, string command, WebSocketSession session, WsMessage message)
        {
            MethodInfo method = type.GetMethod(command ?? "", BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new MissingMethodException(type.Name, command);
            }
            method.Invoke(null, new object[] { session, message });
        }
    }
}
