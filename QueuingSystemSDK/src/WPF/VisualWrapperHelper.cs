/*
 * Creates a WPF element with its parameterless constructor and lets a caller-supplied action
 * configure it before it is returned.
 */
using System;
using System.Windows;

namespace QueuingSystemSDK.WPF
{
    public static class VisualWrapperHelper
    {
        /// <summary>
        /// 新建一个元素并交给 init 设置
        /// </summary>
        public static T Create<T>(Action<T> init) where T : FrameworkElement, new()
        {
            T element = new T();
            init(element);
            return element;
        }
    }
}
