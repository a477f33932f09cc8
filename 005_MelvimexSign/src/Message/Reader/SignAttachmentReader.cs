/*
 * Downloads an attached file and deserializes its UTF-8 JSON into an AttachmentDTO, reversing what
 * SignAttachmentBuilder writes. A body holding the JSON literal null yields null.
 */
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Message.DTO;

namespace Melvimex.Sign.Message.Reader
{
    public class SignAttachmentReader
    {
        public async Task<AttachmentDTO> Read(IAttachedFileViewModel file)
        {
            var stream = await file.Download();
            string json = Encoding.UTF8.GetString(stream.ToArray());

            return JsonConvert.DeserializeObject<AttachmentDTO>(json);
        }
    }
}
