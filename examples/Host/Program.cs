using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Host
{
    /// <summary>
    /// The host program's part. There is no COM here, so the class registered as
    /// "DorraLix.FormWB" is found by its ProgId attribute: Host.exe Method [arguments...] calls
    /// that method with the arguments converted to its parameter types and prints the result.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Host.exe Method [arguments...]");
                return 2;
            }
            Assembly dll = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorraLix.dll"));
            Type type = dll.GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false)
                .Any(a => ((ProgIdAttribute)a).Value == "DorraLix.FormWB"));
            MethodInfo method = type.GetMethod(args[0]);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = Convert.ChangeType(args[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            }
            object result = method.Invoke(Activator.CreateInstance(type), values);
            if (result != null)
            {
                Console.WriteLine(result);
            }
            return 0;
        }
    }
}
