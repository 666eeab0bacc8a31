/*
 * Holds names for an enterprise client library, a client settings file and its section header, and
 * builds the path of the shared_enterprise folder under the Jalsalio root.
 */
using Jalsalio.UI.Utils;
using System.IO;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe {
  public class SoftwareUtils {
    public const string DirectoryNameEnterpriseShared = "shared_enterprise";
    public const string FileNameEnterpriseClient = "bcclient3.dll";
    public const string FileNameJcmClientSettings = "client.ini";
    public const string SectionNameClient = "[Client]";
    public static DirectoryInfo DirectoryInfoEnterpriseShared {
      get {
        // A new DirectoryInfo is built on each call, and the folder is not checked for existence.
        return new DirectoryInfo(System.IO.Path.Combine(PathUtils.DirectoryInfoJalsalio.FullName, DirectoryNameEnterpriseShared));
      }
    }
  }
}
