using QueuingSystemSDK;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TicketClient.Driver
{
    public class IDCardDriver
    {
        public string DriverName;

        /// <summary>
        /// Creates the driver by the type's full name within this class's assembly.
        /// </summary>
        public static IDCardDriver GetInstance(System.Type type)
        {
            var baseType = new IDCardDriver().GetType();
            return (IDCardDriver)Assembly.GetAssembly(baseType).CreateInstance(type.FullName);
        }

        /// <summary>
        /// Creates one instance of every class in this assembly that derives directly from
        /// IDCardDriver. Each needs a public parameterless constructor. Deeper subclasses are not
        /// included.
        /// </summary>
        public static List<IDCardDriver> GetAllDrivers()
        {
            var list = new List<IDCardDriver>();
            var baseType = new IDCardDriver().GetType();
            var asm = Assembly.GetAssembly(baseType);
            System.Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that cannot load here (the WPF pages under Mono) are null; the drivers are not among them.
                types = ex.Types;
            }
            foreach (var t in types.Where(t => t != null && t.BaseType == baseType))
            {
                list.Add((IDCardDriver)asm.CreateInstance(t.FullName));
            }
            return list;
        }

        /// <summary>
        /// 读卡
        /// </summary>
        public virtual IDCard Read()
        {
            // The base driver returns an empty card. Test returns false so the base class never
            // counts as a working reader.
            return new IDCard();
        }

        /// <summary>
        /// 测试读卡器
        /// </summary>
        public virtual bool Test()
        {
            return false;
        }
    }
}
