using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Ionic.Zip;
using Melvimex.Mail;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Small helpers of the add-in: folders it writes to, e-mail address checks, name distances.
    /// </summary>
    public static class GeneralUtils
    {
        /// <summary>
        /// Creates the folder when missing. True only when some rule grants Write and no rule denies
        /// it, inherited rules counted; any failure, creating the folder included, gives false.
        /// </summary>
        public static bool CreateFolderAndCheckPermissions(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var acl = Directory.GetAccessControl(path);
                var rules = acl?.GetAccessRules(true, true, typeof(SecurityIdentifier));
                if (rules == null)
                {
                    return false;
                }

                bool allowed = false;
                bool denied = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    if ((rule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        if (rule.AccessControlType == AccessControlType.Allow)
                        {
                            allowed = true;
                        }
                        else
                        {
                            denied = true;
                        }
                    }
                }

                return allowed && !denied;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsValidEmailAddress(string emailAddress)
        {
            return !string.IsNullOrWhiteSpace(emailAddress) && new EmailAddress(emailAddress).IsValid;
        }

        /// <summary>
        /// The number of single-character insertions, deletions and substitutions that turn one
        /// string into the other.
        /// </summary>
        public static int ComputeLevenshteinDistance(string a, string b)
        {
            a = a ?? string.Empty;
            b = b ?? string.Empty;
            var previous = new int[b.Length + 1];
            var current = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++)
            {
                previous[j] = j;
            }

            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }

                var swap = previous;
                previous = current;
                current = swap;
            }

            return previous[b.Length];
        }

        /// <summary>
        /// Screen edges of a window, in pixels.
        /// </summary>
        public class WindowPosition
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Right { get; set; }
            public int Bottom { get; set; }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        /// <summary>
        /// True when the window in the foreground belongs to this process (the host with the add-in).
        /// Where the system has no window manager API (user32 missing) the application counts as active.
        /// </summary>
        public static bool ApplicationIsActivated()
        {
            try
            {
                var foreground = GetForegroundWindow();
                if (foreground == IntPtr.Zero)
                {
                    return false;
                }

                GetWindowThreadProcessId(foreground, out var processId);
                return processId == (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
            }
            catch (DllNotFoundException)
            {
                return true;
            }
            catch (EntryPointNotFoundException)
            {
                return true;
            }
        }

        /// <summary>
        /// Memory totals of the system, in bytes, as GlobalMemoryStatusEx fills them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MEMORYSTATUSEX
        {
            public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);

        /// <summary>
        /// The system's memory totals; null when the system can't give them.
        /// </summary>
        public static MEMORYSTATUSEX GetMemoryStatus()
        {
            try
            {
                var status = new MEMORYSTATUSEX();
                return GlobalMemoryStatusEx(status) ? status : null;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
            catch (EntryPointNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// The command line the process was started with (from WMI); empty when it can't be read.
        /// </summary>
        public static string GetCommandLine(System.Diagnostics.Process process)
        {
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher(
                    "SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                using (var results = searcher.Get())
                {
                    foreach (System.Management.ManagementBaseObject result in results)
                    {
                        return result["CommandLine"]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch (System.Management.ManagementException)
            {
            }
            catch (PlatformNotSupportedException)
            {
            }
            catch (COMException)
            {
            }

            return string.Empty;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Where the window of the handle stands on screen; a failing call throws with the system's error.
        /// </summary>
        public static WindowPosition GetLocationOfWindow(IntPtr handle)
        {
            if (!GetWindowRect(handle, out var rect))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return new WindowPosition { Left = rect.Left, Top = rect.Top, Right = rect.Right, Bottom = rect.Bottom };
        }

        /// <summary>
        /// The longest full path Windows accepts without the long-path prefix (MAX_PATH, with its
        /// terminating null counted).
        /// </summary>
        private const int MaxPathLength = 260;

        /// <summary>
        /// True when the path names an existing folder; a file or a missing path gives false.
        /// </summary>
        public static bool PathIsDirectory(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// The bytes of all files in the folder and in all its subfolders.
        /// </summary>
        public static long GetDirectorySize(DirectoryInfo directory)
        {
            return directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        /// <summary>
        /// Zips the folder's contents, subfolders included, into "folder name.zip" in a new folder
        /// under the temp path (so two folders of the same name don't meet) and returns its path.
        /// </summary>
        public static string GetZipFileFromFolder(string folderPath)
        {
            string folderName = new DirectoryInfo(folderPath).Name;
            string targetFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(targetFolder);
            string zipPath = CreatePathWithMaxLength(targetFolder, folderName + ".zip");

            using (var zip = new ZipFile())
            {
                zip.AlternateEncoding = System.Text.Encoding.UTF8;
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                zip.AddDirectory(folderPath);
                zip.Save(zipPath);
            }

            return zipPath;
        }

        /// <summary>
        /// The file name in the folder, its name (not its extension) cut short where the full path
        /// would pass MAX_PATH. One character of the name is always kept.
        /// </summary>
        public static string CreatePathWithMaxLength(string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            int excess = path.Length - (MaxPathLength - 1);
            if (excess <= 0)
            {
                return path;
            }

            string extension = Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            name = name.Substring(0, Math.Max(1, name.Length - excess));
            return Path.Combine(folder, name + extension);
        }

        /// <summary>
        /// True when the folder's path, or the path of anything in it at any depth, is too long for
        /// Windows (MAX_PATH); such a folder cannot be read whole to be attached.
        /// </summary>
        public static bool FolderContainsToMuchCharacters(string folder)
        {
            if (folder.Length >= MaxPathLength)
            {
                return true;
            }

            try
            {
                return Directory.EnumerateFileSystemEntries(folder, "*", SearchOption.AllDirectories)
                    .Any(entry => entry.Length >= MaxPathLength);
            }
            catch (PathTooLongException)
            {
                return true;
            }
        }

        /// <summary>
        /// What opening a local file for reading gives: readable, held by another program, denied,
        /// or any other failure (missing file, bad path).
        /// </summary>
        public enum EFileStreamStatus
        {
            Ok,
            InUse,
            UnauthorizedAccess,
            Unknown
        }

        private const int ErrorSharingViolation = 32;
        private const int ErrorLockViolation = 33;

        /// <summary>
        /// Opens the file for reading (others may read too) and tells whether that worked; a sharing
        /// or lock violation counts as in use.
        /// </summary>
        public static EFileStreamStatus CheckLocalFileStatus(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return EFileStreamStatus.Ok;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return EFileStreamStatus.UnauthorizedAccess;
            }
            catch (IOException e)
            {
                int error = Marshal.GetHRForException(e) & 0xFFFF;
                return error == ErrorSharingViolation || error == ErrorLockViolation
                    ? EFileStreamStatus.InUse
                    : EFileStreamStatus.Unknown;
            }
            catch (Exception)
            {
                return EFileStreamStatus.Unknown;
            }
        }

        /// <summary>
        /// The region's example (fixed line) number from the phone number metadata; null for an
        /// unknown region.
        /// </summary>
        public static PhoneNumbers.PhoneNumber GetExamplePhoneNumberForRegion(string region)
        {
            return string.IsNullOrEmpty(region) ? null : PhoneNumbers.PhoneNumberUtil.GetInstance().GetExampleNumber(region);
        }

        /// <summary>
        /// The number as dialled from within the region: the national format for a number of that
        /// region, the international format otherwise.
        /// </summary>
        public static string GetFormattedPhoneNumberForRegion(PhoneNumbers.PhoneNumber phoneNumber, string region)
        {
            return PhoneNumbers.PhoneNumberUtil.GetInstance().FormatOutOfCountryCallingNumber(phoneNumber, region);
        }

        /// <summary>
        /// Puts the text on the clipboard; null or empty text leaves the clipboard as it is.
        /// </summary>
        public static void AddTextToClipboard(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            System.Windows.Forms.Clipboard.SetText(text);
        }

        /// <summary>
        /// Puts the HTML on the clipboard in the Windows HTML clipboard format (a header giving the
        /// byte offsets of the document and of the fragment), with the same HTML as plain text beside
        /// it. Null or empty HTML leaves the clipboard as it is.
        /// </summary>
        public static void AddHTMLToClipboard(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return;
            }

            const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            const string prefix = "<html><body>\r\n<!--StartFragment-->";
            const string suffix = "<!--EndFragment-->\r\n</body></html>";
            var utf8 = System.Text.Encoding.UTF8;

            int headerLength = string.Format(header, 0, 0, 0, 0).Length;
            int startHtml = headerLength;
            int startFragment = startHtml + utf8.GetByteCount(prefix);
            int endFragment = startFragment + utf8.GetByteCount(html);
            int endHtml = endFragment + utf8.GetByteCount(suffix);
            string clipboardHtml = string.Format(header, startHtml, endHtml, startFragment, endFragment) + prefix + html + suffix;

            var data = new System.Windows.Forms.DataObject();
            data.SetData(System.Windows.Forms.DataFormats.Html, clipboardHtml);
            data.SetData(System.Windows.Forms.DataFormats.UnicodeText, html);
            System.Windows.Forms.Clipboard.SetDataObject(data, true);
        }
    }
}
