// Stand-in for the host program: loads one conversion plug-in and converts one settings file.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Obtanix.SettingsConversion
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the plug-in assembly, the source settings file and the target settings file.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: <plug-in dll> <source settings> <target settings>");
                return 2;
            }

            ISettingsConversionLibrary2 library = LoadLibrary(args[0]);
            SettingsFile source = SettingsFile.Load(args[1]);
            if (!library.CanConvertFrom(source.Specification))
            {
                Console.WriteLine("Cannot convert from \"" + source.Specification + "\" into \"" + library.Specification + "\".");
                return 1;
            }

            SettingsAccess settingsAccess = new SettingsAccess(source);
            MessageList messages = new MessageList();
            library.Convert(source.Specification, settingsAccess, messages);
            foreach (string line in messages.Lines)
                Console.WriteLine(line);

            settingsAccess.TargetSettings.Specification = library.Specification;
            settingsAccess.TargetSettings.Save(args[2]);
            return 0;
        }

        /// <summary>
        /// Loads the plug-in assembly and creates its conversion library.
        /// </summary>
        public static ISettingsConversionLibrary2 LoadLibrary(string path)
        {
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(path));
            Type type = assembly.GetTypes().First(t => t.IsClass && typeof(ISettingsConversionLibrary2).IsAssignableFrom(t));
            return (ISettingsConversionLibrary2)Activator.CreateInstance(type);
        }
    }
}
