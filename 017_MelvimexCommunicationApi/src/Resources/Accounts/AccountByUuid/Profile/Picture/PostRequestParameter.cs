/*
 * Picture Post sends DataStream as an octet-stream body, with ContentLength as its declared
 * length.
 */
using System.IO;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Profile.Picture
{
	

	public class PostRequestParameter
	{
		public Stream DataStream { get; set; }

		public long? ContentLength { get; set; }
	}
}
