/*
 * Base class for bindable view models that keep property values in a dictionary keyed by property
 * name. Values are read and written through lambdas such as () => Title. SetValue stores a value
 * and raises PropertyChanged only when it differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 视图模型基类：属性值按属性名存放，SetValue 在值改变时通知绑定
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a plain member access; anything else makes this cast throw
            // InvalidCastException.
            return ((MemberExpression)property.Body).Member.Name;
        }

        protected T GetValue<T>(Expression<Func<T>> property)
        {
            object value;
            return values.TryGetValue(GetPropertyName(property), out value) ? (T)value : default(T);
        }

        protected void SetValue<T>(Expression<Func<T>> property, T value)
        {
            string name = GetPropertyName(property);
            object old;
            // A name with nothing stored yet counts as changed: the first SetValue(() => Count, 0)
            // notifies, and a second one with 0 does not.
            if (values.TryGetValue(name, out old) && Equals(old, value))
            {
                return;
            }
            values[name] = value;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
