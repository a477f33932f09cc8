/*
 * Checks internal WPF helpers, the ScrollableWrapper body preparation and two converters directly,
 * without any window. GetFileType is reached by reflection, through a type looked up by name in
 * the assembly that holds NotifyImpl.
 */
using System.Windows.Threading;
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
			// Only the last extension counts, so "gz" decides the type here, not "tar".
			Assert.Equal(EFileType.Folder, TypeOf("backup.tar.gz"));
			Assert.Equal(EFileType.Document, TypeOf("notes.docx"));
			Assert.Equal(EFileType.Unknown, TypeOf("README"));
			Assert.Equal(EFileType.Unknown, TypeOf(" "));
		}

		[Fact]
		public void ReadBodyIsPreparedForTheHtmlRenderer()
		{
			var body = "<html><head></head><body><p style=\"font-family: Calibri, ; width: 300px\">x</p><td style=\"min-width: 5px\"></td></body></html>";

			var prepared = new ScrollableWrapper(Dispatcher.CurrentDispatcher, body).Body;

			Assert.Contains("<head><style>table { border-collapse: collapse;", prepared);
			// The empty entry after "Calibri, " is dropped from the font list.
			Assert.Contains("font-family: Calibri;", prepared);
			// A plain width of 300px becomes both a min-width and a max-width of 300px.
			Assert.Contains("min-width: 300px; max-width: 300px", prepared);
			// A size already given as min- is left alone.
			Assert.Contains("\"min-width: 5px\"", prepared);
			Assert.Null(new ScrollableWrapper(Dispatcher.CurrentDispatcher, null).Body);
		}

		[Fact]
		public void PolicyDurationWithHoursAndMinutesKeepsTheHours()
		{
			var construct = Melvimex.Internal.WPF.Custom.DateTimeOffsetHelper.DateTimeOffsetToTimeConstruct("PT2H30M");

			// Two hours and thirty minutes make 2.5 hours, which gives 3 whole hours.
			Assert.Equal(3, construct.Hours);
		}

		[Fact]
		public void LargerThanWithAnUnsetValueIsFalse()
		{
			var converter = new Melvimex.Internal.WPF.Converters.LargerThanMultiverter();

			Assert.Equal(false, converter.Convert(new object[] { null, 1.0 }, typeof(bool), null, System.Globalization.CultureInfo.InvariantCulture));
		}

		[Fact]
		public void NotEqualWithAnArrayParameterIsTrueOnlyWhenNoItemMatches()
		{
			var converter = new Melvimex.Internal.WPF.Converters.NotEqualToBooleanConverter();
			var items = new object[] { "Sent", "Draft" };

			// EqualToBooleanConverter tests each array item with a new EqualToBooleanConverter, so
			// an override only changes the overall answer. "Read" matches no item and gives true;
			// "Draft" matches one and gives false.
			Assert.Equal(true, converter.Convert("Read", typeof(bool), items, System.Globalization.CultureInfo.InvariantCulture));
			Assert.Equal(false, converter.Convert("Draft", typeof(bool), items, System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
