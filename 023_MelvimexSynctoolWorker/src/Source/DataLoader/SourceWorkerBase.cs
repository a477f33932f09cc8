/*
 * Holds the source settings next to what WorkerBase keeps and offers two helpers: one turns a GUID
 * string into Base64 of its bytes, the other builds random passwords from digits and letters.
 */
using System;
using System.Security.Cryptography;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader
{
    internal class SourceWorkerBase : WorkerBase
    {
        protected SourceSettings _source;
        public SourceWorkerBase(SourceSettings source, SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
            _source = source;
        }

        /// <summary>
        /// Blank input gives null, and text that is not a GUID comes back unchanged. A parsed GUID
        /// becomes the Base64 of its 16 bytes from Guid.ToByteArray, which is 24 characters ending
        /// in "==".
        /// </summary>
        protected string ConvertGuidToBase64(string guid)
        {
            if (string.IsNullOrWhiteSpace(guid))
                return null;

            var match = Guid.TryParse(guid, out Guid adGuid);
            if (match)
            {
                return Convert.ToBase64String(adGuid.ToByteArray());
            }
            return guid;
        }

        //this generates an cryptographical secure password with only alpanumerical characters
        protected string GeneratePassword(int passwordLenght)
        {
            string pass = string.Empty;
            byte[] byteArray = new Byte[passwordLenght];
            RNGCryptoServiceProvider wrapper = new RNGCryptoServiceProvider();
            // Each random byte yields exactly one character, so the result is passwordLenght
            // characters long.
            wrapper.GetBytes(byteArray);

            foreach (var my in byteArray)
            {
                //62 alphanumeric characters
                var index = my % 62;

                //converted to the right character
                if (index < 10)
                {
                    pass += (char)(48 + index); //numbers 0..9
                }
                else if (index < 36)
                {
                    // Offset 55 maps index 10 to 'A' and 35 to 'Z'; for byte 200, 200 % 62 = 14,
                    // which gives 'E'.
                    pass += (char)((65 - 10) + index); //upper characters A...Z
                }
                else if (index < 62)
                {
                    // Offset 61 maps index 36 to 'a' and 61 to 'z'.
                    pass += (char)((97 - 36) + index); //lower characters a...z
                }
            }

            return pass;
        }
    }
}
