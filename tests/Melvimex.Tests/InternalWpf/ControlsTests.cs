using Melvimex.Internal.WPF.Wrappers;
using Xunit;

namespace Melvimex.Tests.InternalWpf
{
	public class ControlsTests
	{
		[Fact]
		public void AttachmentFileTypeFollowsTheLastExtensionIgnoringCase()
		{
			var utils = typeof(NotifyImpl).Assembly.GetType("Melvimex.Internal.WPF.Utils.Utils");
			EFileType TypeOf(string name) => (EFileType)utils.GetMethod("GetFileType").Invoke(null, new object[] { name });

			Assert.Equal(EFileType.Image, TypeOf("Scan.JPG"));
			Assert.Equal(EFileType.Folder, TypeOf("backup.tar.gz"));
			Assert.Equal(EFileType.Document, TypeOf("notes.docx"));
			Assert.Equal(EFileType.Unknown, TypeOf("README"));
			Assert.Equal(EFileType.Unknown, TypeOf(" "));
		}
	}
}
