/*
 * Gathers shared constants and native interop for an Outlook add-in: format strings, MAPI schema
 * URIs and property tags, P/Invoke bindings into MAPI32.DLL, a body regex, and the strings used
 * for custom properties and internet headers. The MAPI wrappers choose at call time between the
 * decorated 32-bit export and the undecorated 64-bit export. A caller may force that choice;
 * otherwise it comes from the process bitness held in HBitness. A property fetched with
 * HrGetOneProp is a MAPI-allocated buffer that must be released through MAPIFreeBuffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Runtime.Versioning;

namespace Melvimex
{
    public static class ApplicationConstants
    {
        public const string DotNetVersion = ".Net 4.8";

        /// <summary>
        /// "o" is the round-trip pattern: ISO 8601 with seven fractional digits plus the offset or
        /// Z, which parses back to the same value and DateTimeKind.
        /// </summary>
        public const string DateTimeFormat = "o";

        public const string UserConfigurationRootTag = "MelvimexUserConfig";

        /// <summary>
        /// Outlook reports an unset date as midnight on 1 January 4501, so a date equal to this
        /// value is treated as empty.
        /// </summary>
        public static readonly DateTime OutlookEmailDateTimeEmpty = new DateTime(4501, 1, 1, 0, 0, 0);
        /// <summary>
        /// Address type string Outlook gives to Exchange directory entries, to be compared with an
        /// address entry's Type.
        /// </summary>
        public const string GALuserAddressType = "EX";

        public static class Mapi
        {
            /// <summary>
            /// X8 writes the tag as at least eight uppercase hex digits, so a tag of 0x1E becomes
            /// ".../proptag/0x0000001E".
            /// </summary>
            private const string _schemaURI = "http://schemas.microsoft.com/mapi/proptag/0x{0:X8}";

            public const string SmtpAddressSchema =
                "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

            /// <summary>
            /// Ends with a slash so that a header name can be appended to address a property in
            /// this named-property namespace.
            /// </summary>
            public const string HeadersSchema =
                "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";

            public const string HeadersGUID = "{00020386-0000-0000-C000-000000000046}";

            /// <summary>
            /// The tag is cast to uint before formatting, and the string is rebuilt on each access.
            /// </summary>
            public static string HeaderMapiTag => string.Format(_schemaURI, (uint)EMAPITags.PR_TRANSPORT_MESSAGE_HEADERS);

            public const int S_OK = 0;
            public const uint PT_STRING8 = 0x1E;
            public const string IID_IMAPIProp = "00020303-0000-0000-C000-000000000046";
            public const uint PR_SMTP_ADDRESS = 0x39FE001E;
            /// <summary>
            /// IntPtr.Size is 8 only in a 64-bit process. This is read once at type initialisation
            /// and used wherever a bitness argument is left null.
            /// </summary>
            public static bool HBitness = IntPtr.Size == 8;

            /// <summary>
            /// The padding field puts the 8-byte Value at offset 8, so the managed layout matches
            /// the native property value when marshalled.
            /// </summary>
            public struct SPropValue
            {
                public uint ulPropTag;
                public uint dwAlignPad;
                public long Value;
            }

            //DllImports can take strings as arguments (CharSet.Ansi) or use int pointers

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "MAPIInitialize@4")]
            [ResourceExposure(ResourceScope.None)]
            // ReSharper disable once UnusedMember.Global
            public static extern int MAPIInitialize(IntPtr lpMapiInit);

            #region Free Buffer (32 or 64 bit targeted)
            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "MAPIFreeBuffer")]
            public static extern void MAPIFreeBuffer64(IntPtr lpBuffer);

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "MAPIFreeBuffer@4")]
            public static extern void MAPIFreeBuffer32(IntPtr lpBuffer);

            /// <summary>
            /// Always calls the correct 32 or 64 bit method regardless of compile target
            /// </summary>
            /// <param name="lpBuffer"></param>
            /// <param name="Is64Bit"></param>
            public static void MAPIFreeBuffer(IntPtr lpBuffer, bool? Is64Bit = null)
            {
                // A non-null argument overrides detection, and null falls back to HBitness.
                if (Is64Bit ?? HBitness)
                {
                    MAPIFreeBuffer64(lpBuffer);
                }
                else
                {
                    MAPIFreeBuffer32(lpBuffer);
                }
            }
            #endregion

            #region Get One Prop (32 or 64 bit targeted)
            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "HrGetOneProp")]
            public static extern Int32 HrGetOneProp64(IntPtr pmp, uint ulPropTag, out IntPtr ppProp);

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "HrGetOneProp@12")]
            public static extern Int32 HrGetOneProp32(IntPtr pmp, uint ulPropTag, out IntPtr ppProp);

            /// <summary>
            /// Always calls the correct 32 or 64 bit method regardless of compile target
            /// </summary>
            /// <param name="pmp"></param>
            /// <param name="ulPropTag"></param>
            /// <param name="ppProp"></param>
            /// <param name="Is64Bit"></param>
            /// <returns></returns>
            public static int HrGetOneProp(IntPtr pmp, uint ulPropTag, out IntPtr ppProp, bool? Is64Bit = null)
            {
                // ?? binds tighter than ?:, so this reads (Is64Bit ?? HBitness) ? 64-bit : 32-bit.
                // The HRESULT is compared against S_OK, and on success ppProp points to a
                // MAPI-allocated value that is released with MAPIFreeBuffer.
                return Is64Bit ?? HBitness ? HrGetOneProp64(pmp, ulPropTag, out ppProp) : HrGetOneProp32(pmp, ulPropTag, out ppProp);
            }
            #endregion

            /// <summary>
            /// Get MAPI property schema string based on MAPI tag
            /// </summary>
            /// <param name="mapiTag"></param>
            /// <returns></returns>
            public static string GetPropURI(EMAPITags mapiTag)
            {
                // Widens to ulong rather than uint. X8 sets only a minimum width, so any tag that
                // fits in 32 bits prints as in HeaderMapiTag.
                return string.Format(_schemaURI, (ulong)mapiTag);
            }
        }

        public static class MelvimexRegexPatterns
        {
            /// <summary>
            /// Group 1 takes the hex-and-dash segment after /l/open/, and group 2 takes the rest,
            /// which may include further slashes. For example, "/l/open/ab-12/x.y/z" gives "ab-12"
            /// and "x.y/z". The pattern is unanchored, so it matches anywhere in the text.
            /// </summary>
            public static readonly Regex MelvimexConversation3InBody = new Regex(@"/l/open/([-0-9a-fA-F]+)/([-.0-9a-zA-Z+/_]+)");
        }

        public static class GeneralProperties
        {
            public const string Nta7516Header = "X-NTA7516";
        }
        /// <summary>
        /// Literal strings used as custom property names, header names and header values. Each is
        /// an exact key, so editing one changes which stored properties and headers are matched.
        /// </summary>
        public static class MelvimexProperties
        {
            public const string PreferencesPropertyName = "MelvimexPreferences";

            public const string SecuredIconPropertyName = "MelvimexSecuredIconPlaced";

            public const string MessageHashPropertyName = "MelvimexMessageHash";

            public const string IsSentItemsPropertyName = "x-melvimex-IsSentItem";

            public const string ConversationIdPropertyName = "X-Melvimex-ConversationId";

            public const string FooterPlaced = "X-MelvimexFooterPlaced";

            public const string MelvimexUserPropertyName = "X-Melvimex-MessageId";

            public const string SenderHeaderName = "X-Melvimex-Sender";

            public const string ReceiverHeaderName = "X-Melvimex-Receiver";

            public const string GuestMessageShareTokenHeaderName = "X-Melvimex-GuestMessageShareToken";

            public const string ActionNotificationEmailHeaderName = "X-Melvimex-ActionNotification";

            public const string MailTypeHeaderName = "X-Melvimex-email-type";

            public const string SecureDirectMailHeaderValue = "direct_delivered_message";

            public const string DirectDeliveredCopyMailHeaderValue = "direct_delivered_copy";

            public const string SmtpRelayHeader = "melvimex-relay";

            public const string CheckedByMelvimexForDlpHeader = "X-Melvimex-DLP";

            public const string CustomPropertyAttachmentAdded = "x-melvimex-AddedAttachment";

            public const string CustomPropertyHasPlaceHolderAttachment = "x-melvimex-AddedPlaceholderAttachment";

            public const string IslandIdPropertyName = "X-Melvimex-Island-URI";

            public const string ExclusiveMelvimexAttachment = "X-Melvimex-ExclusiveAttachments";
        }
    }
}
