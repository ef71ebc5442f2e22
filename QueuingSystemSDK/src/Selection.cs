/*
 * A selectable item with a display name and a payload of any type; each property is read and
 * written through the base class's GetValue and SetValue, keyed by a lambda naming that property.
 */
using System.Security.Principal;

namespace QueuingSystemSDK
{
    public class Selection : QueuingSystemSDK.ViewModelBase
    {

        public bool IsSelected
        {
            get { return GetValue(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public object data
        {
            get { return GetValue(() => data); }
            set { SetValue(() => data, value); }
        }
    }
  
}
