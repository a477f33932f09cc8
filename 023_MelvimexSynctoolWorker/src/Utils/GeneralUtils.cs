/*
 * Shared helpers for three jobs: creating a folder and checking its access rules for write
 * permission, reading the Description attribute of the interface method named after the caller,
 * and replacing characters that are not allowed in file names.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Melvimex.Synctool.Worker.Utils
{
    public static class GeneralUtils
    {
        public static bool CreateFolderAndCheckPermissions(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                bool hasFullControl = false;
                bool hasDeny = false;
                DirectorySecurity acl = Directory.GetAccessControl(path);
                if (acl == null)
                    return false;
                // Reads both explicit and inherited rules, as SIDs, for every identity, not only
                // the current user.
                System.Security.AccessControl.AuthorizationRuleCollection rules = acl.GetAccessRules(true, true, typeof(SecurityIdentifier));
                if (rules == null)
                    return false;
                foreach (FileSystemAccessRule accessRule in rules)
                {
                    // A rule counts if it includes all Write bits. Any such Deny rule makes the
                    // result false, and at least one such Allow rule is needed for true. A
                    // creation or access-control failure also gives false.
                    if ((accessRule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        if (accessRule.AccessControlType == AccessControlType.Allow)
                        {
                            hasFullControl = true;
                        }
                        else if (accessRule.AccessControlType == AccessControlType.Deny)
                        {
                            hasDeny = true;
                        }
                    }
                }
                return hasFullControl && !hasDeny;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name, so a call inside CreateUser looks
        /// up CreateUser on the interface. A missing method or attribute yields an empty string.
        /// </summary>
        public static string GetDescriptionInStack(Type fromInterface, [CallerMemberName] string callingMethod = "")
        {
            var method = fromInterface.GetMethod(callingMethod);
            var attribute = method?.GetCustomAttributes(typeof(DescriptionAttribute), false)?.FirstOrDefault();
            return (attribute as DescriptionAttribute)?.Description ?? "";
        }

        public static string GetValidFilePathString(string fileName)
        {
            foreach(var invalidChar in Path.GetInvalidFileNameChars())
            {
                // Each invalid character becomes a dash, for example "a/b" becomes "a-b".
                fileName = fileName.Replace(invalidChar, '-');
            }
            return fileName;
        }

        public static bool IsValidFilePath(string fileName)
        {
            // True only when no character had to be replaced.
            return fileName.Equals(GetValidFilePathString(fileName));
        }

    }
}
