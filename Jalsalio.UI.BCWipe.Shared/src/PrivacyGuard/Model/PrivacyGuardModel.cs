/*
 * Keeps one privacy state tree (categories, then groups, then elements) and moves it between an
 * exported Privacy Guard library, JSON snapshot files and callers. Construction normally fetches
 * the initial configuration through the exported GetConfig call. The raw JSON is wrapped as an
 * object keyed by PrivacyState.JsonEntityName and deserialized through PrivacyGuardPacket, parent
 * links are rebuilt, and ObjectReceived is raised. The presets build a modified clone and swap it
 * in, while stored snapshots and GetPrivacyState merge into the existing PrivacyState object
 * instead. Changes go back out either as snapshot files or through the exported SetState call, and
 * buffers returned by GetConfig or GetState are handed back to FreeBuffer in finally blocks.
 */
using Newtonsoft.Json;
using Jalsalio.UI.BCWipe.Shared.DllExports;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model
{
    using PrivacyGuard = Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard;
    using Utils = Jalsalio.UI.Windows.Utils;

    /// <summary>
    /// Model for the privacy settings of a user. Exported-library failures surface as exceptions
    /// from construction and GetPrivacyState, but only as a false return from the Save methods.
    /// </summary>
    public class PrivacyGuardModel : BaseModel, IDisposable
    {
        /// <summary>
        /// Signature of the handlers raised with the model's PrivacyState once ReadConfiguration or
        /// GetPrivacyState has loaded it.
        /// </summary>
        public delegate void ObjectReceivedDelegate(BCWipeFamilyJsonDalObject obj);

        /// <summary>
        /// Read from DirectoryPathPrivacyGuard, unlike the snapshot files, which live in the shared
        /// BCWipeSharedSoftware Privacy Guard directory.
        /// </summary>
        private const String FileNameConfig = "PrivacyGuardConfig.json";
        private const String FileNameOriginalPrivacyState = "PrivacyState.original.json";
        /// <summary>
        /// Cap in bytes, compared with FileInfo.Length before either snapshot file is read; a
        /// larger file raises IOException and is never parsed.
        /// </summary>
        private const Int32 PrivacyStateSerializedLengthMax = 500000;
        public const Int32 TimeoutPacketSendMs = 100;
        public const String FileNameRecentPrivacyState = "PrivacyState.recent.json";

        private bool _disposed;
        public event ObjectReceivedDelegate ObjectReceived;
        /// <summary>
        /// Object that Lock serializes on through Multithreading.Lock.
        /// </summary>
        public Object DalLock = new Object();

        public String DirectoryPathPrivacyGuard { get; set; } = "";
        /// <summary>
        /// ReadConfiguration and the two presets replace this object, while ApplyStoredOriginal,
        /// ApplyStoredRecent and GetPrivacyState update it in place. A reference held elsewhere
        /// therefore sees the changes only in the second case.
        /// </summary>
        public PrivacyState PrivacyState { get; private set; } = new PrivacyState();
        public Boolean UsesOriginalPrivacyState { get; set; } = true;

        /// <summary>
        /// With initDalStructure true, the constructor queries the exported library and can throw
        /// SoftwareException, InvalidOperationException or FileFormatException. With false, it only
        /// installs an empty state.
        /// </summary>
        public PrivacyGuardModel(String directoryPathPrivacyGuard, Boolean useOriginalPrivacyState = true, Boolean initDalStructure = true)
        {
            DirectoryPathPrivacyGuard = directoryPathPrivacyGuard;
            UsesOriginalPrivacyState = useOriginalPrivacyState;
            // Attached before InitializeDalStructure runs, so the event already has a handler when
            // ReadConfiguration raises it inside the constructor. Outside subscribers cannot
            // attach until construction is over.
            ObjectReceived += Functions.Empty1Arg.Invoke;
            if (initDalStructure)
            {
                InitializeDalStructure();
            }
            else
            {
                PrivacyState = new PrivacyState();
            }
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Owns no resources, so disposal only records the _disposed flag once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        #endregion IDisposable implementation

        /// <summary>
        /// Runs the action while holding DalLock; the string labels this lock for
        /// Multithreading.Lock.
        /// </summary>
        public override void Lock(System.Action action)
        {
            Multithreading.Lock(DalLock, action, "Privacy Guard model lock");
        }

        /// <summary>
        /// Loading the structure means asking the exported library for the configuration through
        /// ReadConfiguration.
        /// </summary>
        protected override void InitializeDalStructure()
        {
            ReadConfiguration();
        }

        /// <summary>
        /// Sets only the category level of parent links, pointing each category at the current
        /// PrivacyState.
        /// </summary>
        private void BuildPrivacyStateParentStructure()
        {
            foreach (Category currentCategory in PrivacyState.Categories)
            {
                currentCategory.SetParent(PrivacyState);
            }
        }

        /// <summary>
        /// Edits a clone, so PrivacyState is untouched until the final assignment. Per element, the
        /// order of precedence is the Recommended object (its State, else FullPrivacy.State), then
        /// RecommendedState, then FullPrivacyState. An element with none of these keeps its cloned
        /// State. Elements whose State is still null are dropped, then groups left without
        /// elements, then categories left without groups. For example, a group whose only element
        /// has no recommendation, no full-privacy value and State null disappears along with that
        /// element.
        /// </summary>
        public void ApplyJalsalioRecommended()
        {
            PrivacyState newPrivacyState = PrivacyState.Clone();

            // Removals are collected first and applied after each loop, because removing from a
            // list while a foreach walks it invalidates the enumerator.
            IList<Category> emptyCategories = new List<Category>();
            foreach (var currentCategory in newPrivacyState.Categories)
            {
                IList<Group> emptyGroups = new List<Group>();

                foreach (var currentGroup in currentCategory.Groups)
                {
                    IList<GroupElement> emptyElements = new List<GroupElement>();

                    foreach (var currentElement in currentGroup.Elements)
                    {
                        if (currentElement.Recommended != null)
                        {
                            if (currentElement.Recommended.State != null)
                            {
                                currentElement.State = currentElement.Recommended.State;
                            }
                            else if (currentElement.FullPrivacy?.State != null)
                            {
                                currentElement.State = currentElement.FullPrivacy.State;
                            }
                            // The recommended radio button is applied only when the recommendation
                            // names one and the element actually offers a non-empty RadioButtons
                            // list.
                            if (currentElement.Recommended.RadioButton != null &&
                                currentElement.RadioButtons != null && currentElement.RadioButtons.Count > 0)
                            {
                                currentElement.RadioButton = currentElement.Recommended.RadioButton;
                            }
                        }
                        else if (currentElement.RecommendedState != null)
                        {
                            currentElement.State = currentElement.RecommendedState;
                        }
                        else if (currentElement.FullPrivacyState != null)
                        {
                            currentElement.State = currentElement.FullPrivacyState;
                        }

                        // Checked after every branch, so an element keeps its place whenever any
                        // source, or its earlier value, gave it a State.
                        if (currentElement.State == null)
                        {
                            emptyElements.Add(currentElement);
                        }
                    }

                    foreach (var emptyElement in emptyElements)
                    {
                        currentGroup.Elements.Remove(emptyElement);
                    }

                    // Counted after pruning, so a group that lost all its elements, or never had
                    // any, is removed as well.
                    if (currentGroup.Elements.Count == 0)
                    {
                        emptyGroups.Add(currentGroup);
                    }
                }

                foreach (var emptyGroup in emptyGroups)
                {
                    currentCategory.Groups.Remove(emptyGroup);
                }

                if (currentCategory.Groups.Count == 0)
                {
                    emptyCategories.Add(currentCategory);
                }
            }

            foreach (var emptyCategory in emptyCategories)
            {
                newPrivacyState.Categories.Remove(emptyCategory);
            }

            PrivacyState = newPrivacyState;
        }

        /// <summary>
        /// Unlike ApplyJalsalioRecommended, nothing is removed and every element gets a value. The
        /// order is the FullPrivacy object, then FullPrivacyState, then false.
        /// </summary>
        public void ApplyFullPrivacy()
        {
            PrivacyState newPrivacyState = PrivacyState.Clone();

            foreach (var currentCategory in newPrivacyState.Categories)
            {
                foreach (var currentGroup in currentCategory.Groups)
                {
                    foreach (var currentElement in currentGroup.Elements)
                    {
                        if (currentElement.FullPrivacy != null)
                        {
                            // With a FullPrivacy object present, both State and RadioButton are
                            // overwritten with its values even when those values are null.
                            currentElement.State = currentElement.FullPrivacy.State;
                            currentElement.RadioButton = currentElement.FullPrivacy.RadioButton;
                        }
                        else if (currentElement.FullPrivacyState != null)
                        {
                            currentElement.State = currentElement.FullPrivacyState;
                        }
                        else
                        {
                            currentElement.State = false;
                        }
                    }
                }
            }

            PrivacyState = newPrivacyState;
        }

        /// <summary>
        /// Merges the first saved snapshot into PrivacyState. The file must exist, because
        /// FileInfo.Length throws FileNotFoundException for a missing file, and an empty file
        /// leaves the state unchanged.
        /// </summary>
        public void ApplyStoredOriginal()
        {
            String privacyStateJson = null;
            // The UI culture is captured before it is reset, so the finally block can restore it
            // even when reading fails.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            String filePath = System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioPrivacyGuard.FullName, FileNameOriginalPrivacyState);

            FileInfo originalPrivacyStateFileInfo = new FileInfo(filePath);
            if (originalPrivacyStateFileInfo.Length > PrivacyStateSerializedLengthMax)
            {
                throw new IOException($"Original privacy state JSON file ('{filePath}') is too big");
            }

            try
            {
                Utils.SetCurrentThreadUICulture(null); // Reset culture for %localappdata% system folder
                using (StreamReader file = new StreamReader(filePath))
                {
                    privacyStateJson = file.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                DebugLogger.Instance.Log(ex);
                throw;
            }
            finally
            {
                Utils.SetCurrentThreadUICulture(culture);
            }

            if (!String.IsNullOrEmpty(privacyStateJson))
            {
                String privacyStateJsonWithName = "{\"" + PrivacyState.JsonEntityName + "\":" + privacyStateJson + "}";

                PrivacyState recentPrivacyState = null;
                try
                {
                    DebugLogger.Instance.Log(privacyStateJsonWithName, DebugLogger.LogLevel.EventLogLevelLocalDebug);
                    recentPrivacyState = new PrivacyGuardPacket(privacyStateJsonWithName).Object as PrivacyState;
                }
                catch (JsonSerializationException)
                {
                    // An undeserializable snapshot is deleted and FileFormatException follows; the
                    // deletion result in isDeleted is not checked. Other parse exceptions pass
                    // through without deleting the file.
                    Boolean isDeleted = false;
                    FileSystem.DeleteFile(filePath, out isDeleted);
                    throw new FileFormatException($"Original privacy state JSON file ('{filePath}') contents cannot be deserialized - supposed to be deleted");
                }

                // Merges into the existing object rather than assigning it, so references to
                // PrivacyState stay valid; values are copied first, then references.
                PrivacyState.UpdateValuePublicPropertiesFrom(recentPrivacyState);
                PrivacyState.UpdateReferencePublicPropertiesFrom(recentPrivacyState);
                // Parent links are rebuilt after both merges, since SaveGroupElement walks from an
                // element to its group and category through Parent.
                PrivacyState.BuildParentStructure();
            }
        }

        /// <summary>
        /// Returns false when the file is missing or empty, and true after a merge. An oversized
        /// file raises IOException, and bad JSON raises FileFormatException while leaving the file
        /// in place, unlike the original snapshot.
        /// </summary>
        public Boolean ApplyStoredRecent()
        {
            String privacyStateJson = null;
            String filePath = System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioPrivacyGuard.FullName, FileNameRecentPrivacyState);

            FileInfo recentPrivacyStateFileInfo = new FileInfo(filePath);
            if (!recentPrivacyStateFileInfo.Exists)
            {
                return false;
            }

            if (recentPrivacyStateFileInfo.Length > PrivacyStateSerializedLengthMax)
            {
                throw new IOException($"Recent privacy state JSON file ('{filePath}') is too big");
            }

            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Utils.SetCurrentThreadUICulture(null); // Reset culture for %localappdata% system folder
                using (StreamReader file = new StreamReader(filePath))
                {
                    privacyStateJson = file.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                DebugLogger.Instance.Log(ex);
                throw;
            }
            finally
            {
                Utils.SetCurrentThreadUICulture(culture);
            }

            if (!String.IsNullOrEmpty(privacyStateJson))
            {
                String privacyStateJsonWithName = "{\"" + PrivacyState.JsonEntityName + "\":" + privacyStateJson + "}";

                PrivacyState recentPrivacyState = null;
                try
                {
                    DebugLogger.Instance.Log(privacyStateJsonWithName, DebugLogger.LogLevel.EventLogLevelLocalDebug);
                    recentPrivacyState = new PrivacyGuardPacket(privacyStateJsonWithName).Object as PrivacyState;
                }
                catch (JsonSerializationException)
                {
                    throw new FileFormatException($"Recent privacy state JSON file ('{filePath}') contents cannot be deserialized");
                }

                PrivacyState.UpdateValuePublicPropertiesFrom(recentPrivacyState);
                PrivacyState.UpdateReferencePublicPropertiesFrom(recentPrivacyState);
                PrivacyState.BuildParentStructure();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the whole configuration file from DirectoryPathPrivacyGuard under a reset UI
        /// culture, restoring the caller's culture afterwards. IOExceptions are logged and
        /// rethrown.
        /// </summary>
        private String ReadStringContentFromConfigFile()
        {
            String jsonString = null;

            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Utils.SetCurrentThreadUICulture(null); // Reset culture for localized folder (Program Files)
                using (StreamReader file = new StreamReader(System.IO.Path.Combine(DirectoryPathPrivacyGuard, FileNameConfig)))
                {
                    jsonString = file.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                DebugLogger.Instance.Log(ex);
                throw;
            }
            finally
            {
                Utils.SetCurrentThreadUICulture(culture);
            }

            return jsonString;
        }

        /// <summary>
        /// The lambda reports back through captured locals, and three outcomes are told apart
        /// afterwards. isDllNotFound leads to SoftwareException. isCallPerformed with no JSON leads
        /// to the "returned is null" error. If Try returns with neither flag set, the lambda left
        /// before its second block through an exception not caught there, and the FileLoadException
        /// variant is thrown.
        /// </summary>
        private void ReadConfiguration()
        {
            String userSid = UserIdentities.GetCurrentUserSID();
            String privacyStateJson = null;

            Boolean isCallPerformed = false;
            Boolean isDllNotFound = false;
            DebugLogger.Instance.Try(() =>
            {
                IntPtr buf = IntPtr.Zero;
                IntPtr bufSize = IntPtr.Zero;

                String stringValue = null;
                Boolean isBufferAllocated = false;
                IntPtr getConfigReturnValue = IntPtr.Zero;

                try
                {
                    DebugLogger.Instance.Log("Reading Privacy Guard JSON configuration...");
                    PrivacyGuard.ExecuteExported((System.Action)(() =>
                    {
                        getConfigReturnValue = PrivacyGuard.GetConfig(userSid, ref buf, ref bufSize);
                    }));
                    DebugLogger.Instance.Log("Privacy Guard JSON configuration read");
                }
                catch (AccessViolationException)
                {
                    privacyStateJson = null;
                }
                catch (DllNotFoundException) // File system component missing
                {
                    isDllNotFound = true;
                    privacyStateJson = null;
                    return;
                }

                try
                {
                    // Set before validation, so a failed return value or a marshaling error is
                    // reported as a performed call that returned null.
                    isCallPerformed = true;
                    PrivacyGuard.ExecuteExported((System.Action)(() =>
                        PrivacyGuard.ValidateReturnValue((Object)getConfigReturnValue,
                                                         "privacyGuardUtility_getConfig")));

                    // Set only after validation passes, and before marshaling. A rejected result
                    // is never freed, while a buffer that fails to marshal is still freed in
                    // finally.
                    isBufferAllocated = true;
                    // On a 64-bit process, IntPtr.ToInt32 throws OverflowException above
                    // Int32.MaxValue, and PtrToStringAnsi rejects a negative length. The general
                    // catch turns either into a null result.
                    Int32 bufSizeInt = bufSize.ToInt32();
                    String currentStringValue = Marshal.PtrToStringAnsi(buf, bufSizeInt);
                    Int32 stringLength = currentStringValue.Length;
                    // PtrToStringAnsi(buf, n) decodes exactly n bytes, and Min caps the text at n
                    // characters. With bufSize 120, at most 120 characters are kept.
                    stringValue = currentStringValue.Substring(0, Math.Min(stringLength, bufSizeInt));
                    privacyStateJson = stringValue;
                }
                catch (AccessViolationException)
                {
                    privacyStateJson = null;
                    return;
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                    privacyStateJson = null;
                    return;
                }
                finally
                {
                    // Freeing allocated buffer, if any
                    if (isBufferAllocated)
                    {
                        try
                        {
                            Object resultCodeObj = null;
                            PrivacyGuard.ExecuteExported((System.Action)(() =>
                            {
                                resultCodeObj = PrivacyGuard.FreeBuffer(buf);
                            }));

                            // Only an IntPtr result is inspected, and a nonzero code becomes
                            // InvalidOperationException; any other result type passes unchecked.
                            if (resultCodeObj is IntPtr resultCode)
                            {
                                if (resultCode.ToInt32() != 0)
                                {
                                    throw new InvalidOperationException($"{PrivacyGuard.FileName} has failed to free previously allocated buffer: \"{stringValue.Substring(0, 35)}\"...\"");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            });

            // Null means retrieval failed. An empty string means the call succeeded but returned
            // nothing, which is logged and thrown as FileFormatException.
            if (privacyStateJson == null)
            {
                if (isDllNotFound)
                {
                    String warningMessage = "File " + PrivacyGuard.FileName + " not found.";
                    throw new SoftwareException("Error reading configuration JSON. Software component is missing.", new DllNotFoundException(warningMessage));
                }
                else if (isCallPerformed)
                {
                    throw new InvalidOperationException("Error encountered while trying to retrieve configuration JSON for user " + userSid +
                                                        ".Configuration JSON returned is null.");
                }
                else
                {
                    throw new InvalidOperationException("Error encountered while trying to retrieve configuration JSON for user " + userSid + ".", new FileLoadException("Exported " + PrivacyGuard.FileName + " GetConfig() function call failed."));
                }
            }
            else if (!String.IsNullOrEmpty(privacyStateJson))
            {
                String privacyStateJsonWithName = "{\"" + PrivacyState.JsonEntityName + "\":" + privacyStateJson + "}";

                // This is the one load path that replaces PrivacyState outright; the event then
                // carries the new object.
                PrivacyState = new PrivacyGuardPacket(privacyStateJsonWithName).Object as PrivacyState;
                PrivacyState.BuildParentStructure();
                ObjectReceived?.Invoke(PrivacyState);
            }
            else
            {
                var ex = new FileFormatException("Configuration JSON query returned empty string.");
                DebugLogger.Instance.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes any earlier file first, because File.OpenWrite does not truncate and a shorter
        /// new text would leave old bytes at the end. The first open only creates the file and logs
        /// if it cannot be written to.
        /// </summary>
        private void WritePrivacyStateJsonFile(String fileName, String privacyStateJson)
        {
            FileInfo file = new FileInfo(System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioPrivacyGuard.FullName, fileName));
            if (FileSystem.FileExists(file.FullName))
            {
                FileSystem.DeleteFile(file.FullName, false);
            }

            using (FileStream fileStream = File.OpenWrite(file.FullName))
            {
                if (fileStream != null && !fileStream.CanWrite)
                {
                    DebugLogger.Instance.Log($"Saving privacy state: opened file {file.FullName} but unable to write in it");
                }
            }

            using (FileStream fileStream = File.OpenWrite(file.FullName))
            {
                // The file was just recreated empty, so seeking to the end starts the write at
                // offset 0.
                fileStream.Seek(0, SeekOrigin.End);
                // ASCIIEncoding replaces every non-ASCII character with '?', so such text is not
                // kept as written.
                Byte[] bytesPrivacyStateJson = new System.Text.ASCIIEncoding().GetBytes(privacyStateJson.ToArray());
                fileStream.Write(bytesPrivacyStateJson, 0, bytesPrivacyStateJson.Length);
            }
        }

        /// <summary>
        /// This function writes the "PrivacyState.original.json" file only if it doesn't already exist.
        /// </summary>
        public void WriteOriginalPrivacyStateFileIfInexistent(PrivacyState privacyState)
        {
            // Once the original snapshot exists, later calls do nothing, so the first saved state
            // stays the original. An UnauthorizedAccessException is captured by the handler,
            // logged and then rethrown here.
            if (!FileSystem.FileExists(System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioPrivacyGuard.FullName, FileNameOriginalPrivacyState)))
            {
                UnauthorizedAccessException uaex = null;
                DebugLogger.Instance.Try<UnauthorizedAccessException>((System.Action)(() =>
                {
                    WritePrivacyStateJsonFile(FileNameOriginalPrivacyState, privacyState.ToString());
                }), (ex) =>
                {
                    uaex = ex;
                    DebugLogger.Instance.Log("Failed to save original privacy state JSON file:");
                    return true;
                });

                if (uaex != null)
                {
                    throw uaex;
                }
            }
        }

        /// <summary>
        /// Overwrites the recent snapshot each time; over 100000 characters it only logs and still
        /// writes. ApplyStoredRecent rejects files above PrivacyStateSerializedLengthMax, which is
        /// 500000 bytes.
        /// </summary>
        public void WriteRecentPrivacyStateFile(PrivacyState privacyState)
        {
            if (privacyState.ToString().Length > 100000)
            {
                DebugLogger.Instance.Log("Large privacy state");
            }
            WritePrivacyStateJsonFile(FileNameRecentPrivacyState, privacyState.ToString());
        }

        /// <summary>
        /// Fetches the live state for userSid through GetState, merges it into PrivacyState,
        /// rebuilds parent links and raises ObjectReceived. The error handler logs only the inner
        /// exception of whatever the lambda threw.
        /// </summary>
        public void GetPrivacyState(String userSid)
        {
            String privacyStateJson = null;
            Boolean callSucceeded = false;

            DebugLogger.Instance.Try(() =>
            {
                IntPtr buf = IntPtr.Zero;
                IntPtr bufSize = IntPtr.Zero;
                String stringValue = null;
                Boolean isBufferAllocated = false;

                try
                {
                    Object getStateResult = null;
                    PrivacyGuard.ExecuteExported((System.Action)(() =>
                    {
                        getStateResult = PrivacyGuard.GetState(userSid, ref buf, ref bufSize);
                    }));

                    // Set as soon as GetState returns, before validation. A rejected result gives
                    // the plain error, while an access violation during GetState gives the variant
                    // with an inner FileLoadException.
                    callSucceeded = true;
                    PrivacyGuard.ValidateReturnValue(getStateResult, "privacyGuardUtility_getState");

                    isBufferAllocated = true;
                    Int32 bufSizeInt = bufSize.ToInt32();
                    String privacyStateJsonLocal = Marshal.PtrToStringAnsi(buf, bufSizeInt);
                    Int32 stringLength = privacyStateJsonLocal.Length;
                    privacyStateJson = privacyStateJsonLocal.Substring(0, Math.Min(stringLength, bufSizeInt));
                }
                catch (AccessViolationException)
                {
                    return;
                }
                finally
                {
                    // Freeing allocated buffer, if any
                    if (isBufferAllocated)
                    {
                        try
                        {
                            Object resultCodeObj = null;
                            PrivacyGuard.ExecuteExported((System.Action)(() =>
                            {
                                resultCodeObj = PrivacyGuard.FreeBuffer(buf);
                            }));

                            if (resultCodeObj is IntPtr resultCode)
                            {
                                if (resultCode.ToInt32() != 0)
                                {
                                    throw new InvalidOperationException($"{PrivacyGuard.FileName} has failed to free previously allocated buffer: \"{stringValue.Substring(0, 35)}\"...\"");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }, (ex) =>
            {
                if (ex.InnerException != null)
                {
                    DebugLogger.Instance.Log(ex.InnerException);
                }
                return true;
            });

            // Logged before the null check, so a failed retrieval is logged too, with nothing
            // after the prefix.
            DebugLogger.Instance.Log("PG utility model received " + privacyStateJson, DebugLogger.LogLevel.EventLogLevelLocalDebug);

            if (privacyStateJson == null)
            {
                if (callSucceeded)
                {
                    throw new InvalidOperationException("Error encountered while trying to retrieve current privacy state for user " + userSid + ".");
                }
                else
                {
                    throw new InvalidOperationException("Error encountered while trying to retrieve current privacy state for user " + userSid + ".", new FileLoadException("Exported " + PrivacyGuard.FileName + " GetState() function call failed."));
                }
            }

            // Parse errors at this point are not caught here and go straight to the caller.
            String privacyStateJsonWithName = "{\"" + PrivacyState.JsonEntityName + "\":" + privacyStateJson + "}";
            var newPrivacyState = new PrivacyGuardPacket(privacyStateJsonWithName).Object as PrivacyState;
            this.PrivacyState.UpdateValuePublicPropertiesFrom(newPrivacyState);
            this.PrivacyState.UpdateReferencePublicPropertiesFrom(newPrivacyState);
            this.PrivacyState.BuildParentStructure();
            ObjectReceived?.Invoke(this.PrivacyState);
        }

        /// <summary>
        /// Sends the whole serialized state for userSid through SetState. The length passed is the
        /// string's character count. Returns true only when ValidateReturnValue accepted the
        /// result; any exception is logged and yields false.
        /// </summary>
        public Boolean SavePrivacyState(PrivacyState privacyState, String userSid)
        {
            Boolean retVal = false;

            DebugLogger.Instance.Try(() =>
            {
                String privacyStateJson = privacyState.ToString();
                DebugLogger.Instance.Log("PG utility model sent " + privacyStateJson, DebugLogger.LogLevel.EventLogLevelLocalDebug);
                PrivacyGuard.ExecuteExported((System.Action)(() =>
                {
                    PrivacyGuard.ValidateReturnValue(PrivacyGuard.SetState(userSid, privacyStateJson, privacyStateJson.Length), "privacyGuardUtility_setState");
                    retVal = true;
                }));
            }, (ex) =>
            {
                DebugLogger.Instance.Log("Error encountered while trying to update current privacy state for user " + userSid + ":");
                DebugLogger.Instance.Log(ex, true);
                return false;
            });

            return retVal;
        }

        /// <summary>
        /// Sends a single element's State and RadioButton to SetState and returns false on any
        /// error. The Id lookup, the null-State check and the walk up through Parent all run inside
        /// the outer Try, so their exceptions are logged rather than thrown.
        /// </summary>
        public Boolean SaveGroupElement(GroupElement element, String userSid)
        {
            Boolean retVal = false;

            DebugLogger.Instance.Try(() =>
            {
                // Finding element ParentId
                GroupElement existingElement = null;
                Group existingElementGroup;
                foreach (var cat in PrivacyState.Categories)
                {
                    foreach (var grp in cat.Groups)
                    {
                        foreach (var elm in grp.Elements)
                        {
                            // The null-State check runs only once a matching Id is found; an
                            // unknown Id leads to the ArgumentException below instead.
                            if (elm.Id == element.Id)
                            {
                                if (element.State == null)
                                {
                                    throw new ArgumentNullException("element.State");
                                }
                                existingElement = elm;
                            }
                            // These breaks stop all three loops at the first match, so later
                            // elements sharing that Id are ignored.
                            if (existingElement != null)
                            {
                                break;
                            }
                        }
                        if (existingElement != null)
                        {
                            break;
                        }
                    }
                    if (existingElement != null)
                    {
                        break;
                    }
                }

                if (existingElement == null)
                {
                    throw new ArgumentException("Current privacy state does not contain group element specified", nameof(element));
                }

                // Modifying existing element state in new privacy state object
                existingElementGroup = existingElement.Parent as Group;

                // Builds a minimal tree holding only the target element under copies of its
                // category and group ids. For example, element E in group G of category C is sent
                // as C, then G, then E with the new State and RadioButton, so no other setting
                // appears in the payload.
                PrivacyState elementPrivacyState = new PrivacyState();
                elementPrivacyState.Categories = new List<Category>();
                elementPrivacyState.Categories.Add(new Category() { Id = (existingElementGroup.Parent as Category).Id });
                elementPrivacyState.Categories.First().Groups = new List<Group>();
                elementPrivacyState.Categories.First().Groups.Add(new Group() { Id = existingElementGroup.Id });
                elementPrivacyState.Categories.First().Groups.First().Elements = new List<GroupElement>();
                elementPrivacyState.Categories.First().Groups.First().Elements.Add(
                        new GroupElement()
                        {
                            Id = existingElement.Id,
                            State = element.State,
                            RadioButton = element.RadioButton
                        });

                // Save new privacy state
                DebugLogger.Instance.Try(() =>
                {
                    String privacyStateJson = elementPrivacyState.ToString();
                    PrivacyGuard.ExecuteExported((System.Action)(() =>
                    {
                        PrivacyGuard.ValidateReturnValue(PrivacyGuard.SetState(userSid, privacyStateJson, privacyStateJson.Length), "privacyGuardUtility_setState");
                        retVal = true;
                    }));
                }, (ex) =>
                {
                    DebugLogger.Instance.Log("Error encountered while trying to update current privacy state for user " + userSid + ":");
                    DebugLogger.Instance.Log(ex, true);
                    return false;
                });
            }, (ex) =>
            {
                DebugLogger.Instance.Log("Error encountered while trying to update current privacy state for user " + userSid + ":");
                DebugLogger.Instance.Log(ex, true);
                return false;
            });

            return retVal;
        }
    }
}
