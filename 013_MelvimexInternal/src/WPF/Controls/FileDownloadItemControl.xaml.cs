/*
 * Drives one downloadable incoming-file entry, with every action keyed to the status of the bound
 * file's item. The File dependency property holds the wrapper that each handler reads. A double
 * left click opens a local copy, or otherwise awaits the auto-download and then launches the file
 * if it now exists at the auto-download path. Cancel acts only while the item is downloading or
 * pending. Open and open-folder need the Local status, and save-as needs any status other than
 * those two.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
	/// <summary>
	/// Interaction logic for FileDownloadItemControl.xaml
	/// </summary>
	public partial class FileDownloadItemControl : UserControl
	{
		/// <summary>
		/// Almost every handler treats a null File or a null File.Item as nothing to do.
		/// </summary>
		public MelvimexIncomingFileWrapper File
		{
			get { return (MelvimexIncomingFileWrapper)GetValue(FileProperty); }
			set { SetValue(FileProperty, value); }
		}

		/// <summary>
		/// Identified the <see cref="File"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FileProperty =
			DependencyProperty.Register("File", typeof(MelvimexIncomingFileWrapper), typeof(FileDownloadItemControl), new PropertyMetadata());

		public FileDownloadItemControl()
		{
			try
			{
				// A failure while loading the XAML is logged and the constructor returns normally,
				// so the control can exist without its visual tree.
				InitializeComponent();
			}
			catch(Exception ex)
			{
				MelvimexCore.Get<ILogger>().LogException(ex);
			}
		}

		private async void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			await CallWrapper.WrapCallAsync(async () =>
			{
				// Double left click
				if((e.ClickCount == 2) && (e.ChangedButton == MouseButton.Left))
				{
					// Handled is set before the await, so the double click is marked handled
					// before the download begins.
					e.Handled = true;

					if(((File != null) && (File.Item != null)))
					{
						// Downloaded
						if(File.Item.Status == EIncomingFileStatus.Local)
						{
							// Open
							OpenFile();
						}
						else
						{
							// The path is read before the download starts; afterwards File.Exists
							// on that same path decides whether the download produced a file to
							// launch.
							string fullPath = File.Item.AutoDownloadPath;

							// Start download
							await File.Item.StartAutoDownloadAsync(false);

							// Check if we should open it now we already downloaded it
							if(System.IO.File.Exists(fullPath))
							{
								try
								{
									// A launch failure is logged and is not rethrown to the
									// caller.
									Process.Start(fullPath);
								}
								catch(Exception ex)
								{
									MelvimexCore.Get<ILogger>().LogException(ex);
								}
							}
						}
					}
				}
			});
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				if((File != null) && (File.Item != null))
				{
					// Cancelling is limited to the two in-progress states; a click in any other
					// state does nothing.
					if((File.Item.Status == EIncomingFileStatus.Downloading) || (File.Item.Status == EIncomingFileStatus.PendingDownload))
					{
						File.Item.CancelDownload();
					}
				}
			});
		}

		private void OpenFile()
		{
			CallWrapper.WrapCall(() =>
			{
				if(((File != null) && (File.Item != null) && (File.Item.Status == EIncomingFileStatus.Local)))
				{
					// LocalCopy is launched as it is, so it opens in whatever program the shell
					// associates with the file.
					Process.Start(File.Item.LocalCopy);
				}
			});
		}

		private void OpenFile_Click(object sender, RoutedEventArgs e)
		{
			OpenFile();
		}

		private void OpenFolder_Click(object sender, RoutedEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				if(((File != null) && (File.Item != null) && (File.Item.Status == EIncomingFileStatus.Local)))
				{
					// For a LocalCopy of C:\Downloads\report.pdf this gives C:\Downloads, which
					// Process.Start then opens.
					string path = Path.GetDirectoryName(File.Item.LocalCopy);

					Process.Start(path);
				}
			});
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			SaveAs();
		}

		private void SaveAs()
		{
			CallWrapper.WrapCall(() =>
			{
				// Save-as is refused while a download is running or queued, so no copy is
				// attempted from a file that is still arriving.
				if((File != null) && (File.Item != null) &&
				   (File.Item.Status != EIncomingFileStatus.Downloading) && (File.Item.Status != EIncomingFileStatus.PendingDownload))
				{
					// The item's Name is passed as the suggested file name.
					string targetPath = MelvimexCore.Get<IUIController>().ShowSaveFileAsDialog(File.Item.Name);

					// A null, empty or whitespace result skips the save.
					if(!String.IsNullOrWhiteSpace(targetPath))
					{
						// The returned task is not awaited, so SaveAs returns before the copy
						// finishes.
						File.Item.SaveAsAsync(targetPath);
					}
				}
			});
		}

		private void OnFileInfoClick(object sender, RoutedEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				File.ShowFileInfo();
			});
		}

		private void OnFileDetailsClick(object sender, RoutedEventArgs e)
		{
			// Runs the same status-gated save dialog as Save_Click.
			SaveAs();
		}
	}
}
