/*
 * Static accessors read identity data from the process entry assembly by reflection; derived
 * classes supply the abstract IsBuiltWithDebug flag.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.Utils
{
    public abstract class AssemblyInfoBase
    {
        public abstract bool IsBuiltWithDebug { get; }
        public static System.Reflection.Assembly EntryAssembly
        {
            get { return System.Reflection.Assembly.GetEntryAssembly(); }
        }
        public static System.Version EntryAssemblyVersion
        {
            get { return AssemblyInfoBase.EntryAssembly.GetName().Version; }
        }
        public static string EntryAssemblyTitle
        {
            // Requires an AssemblyTitleAttribute on the entry assembly; without one the lookup
            // yields null and reading Title throws.
            get { return (AssemblyInfoBase.EntryAssembly.GetCustomAttribute<AssemblyTitleAttribute>() as AssemblyTitleAttribute).Title; }
        }
        public static string EntryAssemblyFileNameOnly
        {
            get { return AssemblyInfoBase.EntryAssembly.GetName().Name; }
        }
        public static String EntryAssemblyGuid
        {
            get
            {  
                // Identification
                object[] attributes = AssemblyInfoBase.EntryAssembly.GetCustomAttributes(typeof(GuidAttribute), false);
                // Takes the first GuidAttribute found; an assembly with none makes GetValue(0)
                // throw IndexOutOfRangeException.
                return ((GuidAttribute)attributes.GetValue(0)).Value.ToString();
            }
        }
    }
}
