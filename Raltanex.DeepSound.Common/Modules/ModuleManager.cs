/*
 * Finds DeepSoundModule plugins by loading every DLL in a folder and creating each exported
 * concrete subclass, then keeps them in a static list sorted by ModuleOrder. The other static
 * properties hold shared application values that any code can read or set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Raltanex.DeepSound.Common.Modules
{
    public class ModuleManager
    {
        public static List<DeepSoundModule> Modules { get; private set; }
        public static Window MainWindow { get; set; }
        public static string Donator { get; set; }

        public static void LoadModules(string modulesFolder)
        {
            // Each call replaces the list, so a missing folder leaves Modules empty rather than
            // null.
            Modules = new List<DeepSoundModule>();
            if (Directory.Exists(modulesFolder))
            {
                string[] dlls = Directory.GetFiles(modulesFolder, "*.dll");

                foreach (string dll in dlls)
                {
                    // Any failure inside a DLL is swallowed, and modules already created from
                    // earlier types of the same DLL stay in the list.
                    try
                    {
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(dll);

                        foreach (Type type in assembly.GetExportedTypes())
                        {
                            // Abstract subclasses are skipped. A constructor-less subclass throws in
                            // CreateInstance, which ends processing of that DLL.
                            if (typeof(DeepSoundModule).IsAssignableFrom(type) && !type.IsAbstract)
                            {
                                DeepSoundModule module = (DeepSoundModule)Activator.CreateInstance(type);
                                Modules.Add(module);
                            }
                        }
                    }
                    catch
                    {
                    }
                }                
            }
            // OrderBy is stable, so modules with equal ModuleOrder keep their load order.
            Modules = Modules.OrderBy(module => module.ModuleOrder).ToList();
        }

        public static string OutputFolder { get; set; }
    }
}
