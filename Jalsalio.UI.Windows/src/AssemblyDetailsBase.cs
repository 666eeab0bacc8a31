using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Provides access to assemby details
    /// </summary>
    /// <seealso cref="AssemblyDetails"/>
    public abstract class AssemblyDetailsBase
    {
        /// <summary>
        /// Gets a filename only of the executing assembly
        /// </summary>
        public static string FileNameOnly
        {
            get
            {
                // This is the simple name without path or extension, and it names the assembly
                // holding this code rather than the entry assembly.
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// Gets the entry assembly
        /// </summary>
        public static Assembly EntryAssembly
        {
            get
            {
                return Assembly.GetEntryAssembly();
            }
        }

        /// <summary>
        /// Gets the entry assembly version
        /// </summary>
        public static Version EntryAssemblyVersion
        {
            get
            {
                // EntryAssembly is null when the process was started from unmanaged code, and
                // every entry-assembly getter then throws a NullReferenceException.
                return EntryAssembly.GetName().Version;
            }
        }

        /// <summary>
        /// Gets the entry assembly title
        /// </summary>
        public static string EntryAssemblyTitle
        {
            get
            {
                var titleAttribute = EntryAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
                // Falls back to the simple assembly name when no AssemblyTitleAttribute is
                // present, so the title is never null while an entry assembly exists.
                return titleAttribute == null ? EntryAssembly.GetName().Name : titleAttribute.Title;
            }
        }

        /// <summary>
        /// Gets the entry assembly file name only (either .exe or .dll)
        /// </summary>
        public static string EntryAssemblyFileNameOnly
        {
            get
            {
                return EntryAssembly.GetName().Name;
            }
        }

        /// <summary>
        /// Gets the entry assembly GUID.
        /// </summary>
        public static string EntryAssemblyGuid
        {
            get
            {
                // Throws if the entry assembly has no GuidAttribute, since GetValue(0) is read on
                // an empty array; also throws when EntryAssembly is null.
                return ((GuidAttribute)EntryAssembly.GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current executing assembly is built as debug or not
        /// </summary>
        public abstract bool IsBuiltWithDebug
        {
            get;
        }
    }
}
