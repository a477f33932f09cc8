// Stand-in for Outlook as the host of the add-in: it creates the in-memory Outlook application, loads the add-in module
// by assembly and type name as Add-in Express does, raises its lifecycle events, and turns simple commands read on
// standard input into what Outlook raises for a user's act. It prints what the add-in did, so that a run can be read.
// Start (from the repository root, the backend stand-in started first):
//   MONO_PATH=$PWD/stubs/OutlookHost/bin/Debug/wpf-stand-in xvfb-run -a mono stubs/OutlookHost/bin/Debug/OutlookHost.exe [--addin PATH] [--backend http://localhost:18080/]
//     [--collector-port 9090] [--user "Alice <alice@example.com>"] < script.txt
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;

namespace OutlookHost
{
	public static class Program
	{
		public const string AddinTypeName = "Melvimex.OfficePlugin.Addin.AddinModule";

		[STAThread]
		public static int Main(string[] args)
		{
			var stdout = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
			Console.SetOut(stdout);
			string addin = null, backend = null, user = "Alice <alice@example.com>";
			int collectorPort = 9090;
			for (int i = 0; i < args.Length; i++)
			{
				string next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
				switch (args[i])
				{
					case "--addin": addin = next(); break;
					case "--backend": backend = next(); break;
					case "--collector-port": collectorPort = int.Parse(next()); break;
					case "--user": user = next(); break;
					default:
						Console.Error.WriteLine("usage: OutlookHost [--addin Melvimex.OfficePlugin.dll] [--backend URL] [--collector-port N] [--user \"Name <address>\"] < commands");
						return 2;
				}
			}

			AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine("error: unhandled: " + e.ExceptionObject);
			var host = new Host(addin ?? DefaultAddinPath(), backend, collectorPort, user);
			int code = host.Run(Console.In);

			// Outlook runs the add-in on .NET Framework, which ends the process when its exit handlers take more than
			// 2 seconds; Mono waits for them (the add-in's host, stopped but not disposed, waits in its own).
			new Thread(() =>
			{
				Thread.Sleep(2000);
				ExitNow(code);
			}) { IsBackground = true }.Start();
			Environment.Exit(code);
			return code;
		}

		[System.Runtime.InteropServices.DllImport("libc", EntryPoint = "_exit")]
		private static extern void ExitNow(int code);

		/// <summary>The add-in next to the host, else the add-in project's build output in the same checkout.</summary>
		private static string DefaultAddinPath()
		{
			var here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			var beside = Path.Combine(here, "Melvimex.OfficePlugin.dll");
			return File.Exists(beside) ? beside : Path.GetFullPath(Path.Combine(here, "..", "..", "..", "..", "024_MelvimexOfficePlugin", "bin", "Debug", "Melvimex.OfficePlugin.dll"));
		}
	}

	/// <summary>Plays Outlook: one application with its explorer, the add-in module, and the commands of a run.</summary>
	public class Host
	{
		private readonly string _addinPath;
		private readonly string _backend;
		private readonly int _collectorPort;
		private readonly OutlookApp _app;
		private readonly ExplorerWindow _explorer;
		private readonly HashSet<Mail> _hooked = new HashSet<Mail>();
		private readonly Dictionary<string, string> _ribbon = new Dictionary<string, string>();
		private readonly HashSet<Form> _shownForms = new HashSet<Form>();
		private readonly Dictionary<string, long> _logOffsets = new Dictionary<string, long>();
		private readonly string _dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Melvimex", "OfficePlugin");
		private ADXAddinModule _module;
		private bool _userActing;
		private int _exitCode;

		public Host(string addinPath, string backend, int collectorPort, string user)
		{
			_addinPath = addinPath;
			_backend = backend;
			_collectorPort = collectorPort;
			int lt = user.IndexOf('<');
			var name = lt > 0 ? user.Substring(0, lt).Trim() : user;
			var address = lt > 0 ? user.Substring(lt + 1).TrimEnd('>', ' ') : user;
			_app = new OutlookApp(name, address);
			_explorer = (ExplorerWindow)_app.ActiveExplorer();
			AddProfile(address);
			Connect();
		}

		/// <summary>Outlook's profile holds the mailbox's account: a service whose section names it (as Redemption's profile manager reads it).</summary>
		private static void AddProfile(string address)
		{
			const int PR_DISPLAY_NAME_W = 0x3001001F, PR_PROFILE_USER_SMTP_EMAIL_ADDRESS_W = 0x6641001F;
			var service = new ProfMan.Service();
			service.ProfSect[PR_DISPLAY_NAME_W] = address;
			service.ProfSect[PR_PROFILE_USER_SMTP_EMAIL_ADDRESS_W] = address;
			// The profile holds just this one service for the one mailbox, whereas an Outlook
			// profile can hold several accounts and services.
			var profile = new ProfMan.Profile { Name = "Outlook" };
			profile.Services.Items.Add(service);
			ProfMan.ProfManLoader.Configured.Add(profile);
		}

		private IEnumerable<ADXOutlookAppEvents> AppEvents => _module?.GetComponents<ADXOutlookAppEvents>() ?? Enumerable.Empty<ADXOutlookAppEvents>();

		private IEnumerable<ADXOlFormsManager> FormsManagers => _module?.GetComponents<ADXOlFormsManager>() ?? Enumerable.Empty<ADXOlFormsManager>();

		private Mail CurrentMail => (_app.ActiveInspector() as InspectorWindow)?.Item;

		public int Run(TextReader input)
		{
			WriteSettings();
			LogTail(skip: true);
			Start();

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					lines.Add(line);
				}

				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			while (!lines.IsCompleted)
			{
				// Outlook runs its message loop without pause, so queued UI work of the add-in
				// runs at once. Here that work runs only inside Pump. With an add-in loaded, each
				// 50 ms without input is followed by one DoEvents pass, because Pump(0) still
				// enters its do-while once, and each command is followed by 200 ms of pumping.
				if (!lines.TryTake(out var line, 50))
				{
					Pump(0);
					continue;
				}

				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}

				Console.WriteLine("> " + line);
				if (line == "quit")
				{
					break;
				}

				Guard(line, () => Execute(line));
				Pump(200);
				Report();
			}

			Quit();
			return _exitCode;
		}

		#region Start and quit

		/// <summary>The system configuration the add-in reads points at the backend stand-in (written when missing, or when --backend is given).</summary>
		private void WriteSettings()
		{
			var path = Path.Combine(_dataFolder, "melvimex.config.xml");
			if (File.Exists(path) && _backend == null)
			{
				Console.WriteLine("settings: " + path + " (kept)");
				return;
			}

			var api = (_backend ?? "http://localhost:18080/").TrimEnd('/') + "/";
			var uri = new Uri(api);
			Directory.CreateDirectory(_dataFolder);
			File.WriteAllText(path, "<SystemConfiguration>\n"
				+ "  <MelvimexApi>" + api + "api/</MelvimexApi>\n"
				+ "  <MelvimexWebSocket>ws://" + uri.Authority + "/api/ws/</MelvimexWebSocket>\n"
				+ "  <SignApi>" + api + "sign/</SignApi>\n"
				+ "  <MelvimexWebApp>" + api + "</MelvimexWebApp>\n"
				+ "  <DefaultConnectionLimit>10</DefaultConnectionLimit>\n"
				+ "  <RemoteLoggingLevel>Warning</RemoteLoggingLevel>\n"
				+ "  <MelvimexAnalyticsApiUrl>http://" + uri.Host + "</MelvimexAnalyticsApiUrl>\n"
				+ "  <MelvimexAnalyticsPort>" + _collectorPort + "</MelvimexAnalyticsPort>\n"
				+ "</SystemConfiguration>\n");
			Console.WriteLine("settings: " + path + " -> " + api);
		}

		/// <summary>Loads the add-in as Add-in Express does, raises AddinInitialize and AddinStartupComplete, then opens the explorer.</summary>
		private void Start()
		{
			var type = LoadAddinType();
			if (type != null)
			{
				Guard("AddinInitialize", () =>
				{
					_module = ADXAddinModule.Create(type, _app, "Outlook", "16.0");
					Console.WriteLine("outlook: AddinInitialize raised");
				});
				if (_module != null)
				{
					Guard("AddinStartupComplete", () => _module.RaiseStartupComplete());
					Console.WriteLine("outlook: AddinStartupComplete raised");
					Console.WriteLine("addin: IsLoaded = " + type.GetField("IsLoaded")?.GetValue(null));
					Console.WriteLine("addin: OutlookController = " + (type.GetProperty("OutlookController")?.GetValue(_module)?.GetType().Name ?? "null"));
					Console.WriteLine("addin: host started = " + HostLifetime("ApplicationStarted"));
				}
				else
				{
					_exitCode = 1;
				}
			}

			Console.WriteLine("outlook: explorer open on " + _explorer.CurrentFolder.Name + " of " + _app.Namespace.DefaultAccount.SmtpAddress);
			foreach (var forms in FormsManagers)
			{
				Guard("explorer panes", () => forms.ShowForms(_explorer, false));
			}

			_explorer.Activate();
			Pump(300);
			Report();
		}

		private Type LoadAddinType()
		{
			if (!File.Exists(_addinPath))
			{
				Console.WriteLine("addin: missing: " + _addinPath + " not found (build 024_MelvimexOfficePlugin first); Outlook runs without it");
				_exitCode = 3;
				return null;
			}

			var folder = Path.GetDirectoryName(Path.GetFullPath(_addinPath));
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
			{
				var name = new AssemblyName(e.Name).Name;
				var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
				var file = Path.Combine(folder, name + ".dll");
				if (!File.Exists(file))
				{
					file = Path.Combine(folder, "wpf-stand-in", name + ".dll");
				}

				if (!File.Exists(file))
				{
					file = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "wpf-stand-in", name + ".dll");
				}
				return loaded ?? (File.Exists(file) ? Assembly.LoadFrom(file) : null);
			};
			var type = Assembly.LoadFrom(_addinPath).GetType(Program.AddinTypeName);
			if (type == null)
			{
				Console.WriteLine("addin: missing: type " + Program.AddinTypeName + " is not in " + _addinPath + " (AddinModule is not in the build yet); Outlook runs without it");
				_exitCode = 3;
			}

			return type;
		}

		/// <summary>Outlook closes: its windows close, Quit, then AddinBeginShutdown and AddinFinalize.</summary>
		private void Quit()
		{
			Console.WriteLine("outlook: quitting");
			Guard("quit", () => _app.Shutdown());
			if (_module != null)
			{
				Guard("AddinBeginShutdown", () => _module.RaiseBeginShutdown());
				Console.WriteLine("outlook: AddinBeginShutdown raised");
				Pump(500);
				Guard("AddinFinalize", () => _module.RaiseFinalize());
				Console.WriteLine("outlook: AddinFinalize raised");
				var until = DateTime.UtcNow.AddSeconds(10);
				do
				{
					Pump(100);
				}
				while (HostLifetime("ApplicationStopped") == false && DateTime.UtcNow < until);
				Console.WriteLine("addin: host stopped = " + HostLifetime("ApplicationStopped"));
			}

			Report();
			Console.WriteLine("outlook: closed");
		}

		/// <summary>Whether the add-in's application host (the module's Host) has raised this lifetime event; null when there is no host.</summary>
		private bool? HostLifetime(string tokenName)
		{
			var host = _module?.GetType().GetProperty("Host", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(_module);
			var ihost = host?.GetType().GetInterface("Microsoft.Extensions.Hosting.IHost");
			var services = ihost?.GetProperty("Services")?.GetValue(host) as IServiceProvider;
			var lifetimeType = ihost?.Assembly.GetType("Microsoft.Extensions.Hosting.IHostApplicationLifetime");
			var lifetime = lifetimeType == null ? null : services?.GetService(lifetimeType);
			return lifetime == null ? (bool?)null : ((CancellationToken)lifetimeType.GetProperty(tokenName).GetValue(lifetime)).IsCancellationRequested;
		}

		#endregion

		#region Outlook's events to the add-in

		/// <summary>Passes the in-memory application's events on to the module's event components and forms managers.</summary>
		private void Connect()
		{
			_app.ItemSend += (object item, ref bool cancel) =>
			{
				Console.WriteLine("outlook: ItemSend '" + (item as Mail)?.Subject + "'");
				bool cancelled = false;
				foreach (var events in AppEvents)
				{
					Guard("ItemSend", () => cancelled |= events.RaiseItemSend(item));
				}

				cancel |= cancelled;
			};
			_app.NewMailEx += ids =>
			{
				Console.WriteLine("outlook: NewMailEx " + ids);
				Raise("NewMailEx", e => e.RaiseNewMailEx(ids));
			};
			_app.Quit += () => Raise("Quit", e => e.RaiseQuit());
			_app.InspectorList.NewInspector += inspector => OnNewInspector((InspectorWindow)inspector);

			_explorer.SelectionChange += () =>
			{
				Console.WriteLine("outlook: SelectionChange in " + _explorer.CurrentFolder.Name + ": " + string.Join(", ", _explorer.SelectedItems.List.OfType<Mail>().Select(m => "'" + m.Subject + "'")));
				foreach (var mail in _explorer.SelectedItems.List.OfType<Mail>())
				{
					Hook(mail);
				}

				Raise("ExplorerSelectionChange", e => e.RaiseExplorerSelectionChange(_explorer));
				foreach (var forms in FormsManagers)
				{
					Guard("explorer panes", () => forms.ActivateWindow(_explorer));
				}
			};
			_explorer.ExplorerActivate += () => Raise("ExplorerActivate", e => e.RaiseExplorerActivate(_explorer));
			_explorer.ExplorerClose += () =>
			{
				Raise("ExplorerClose", e => e.RaiseExplorerClose(_explorer));
				foreach (var forms in FormsManagers)
				{
					Guard("explorer panes", () => forms.CloseWindow(_explorer));
				}
			};
			_explorer.InlineResponse += item => Raise("ExplorerInlineResponse", e => e.RaiseExplorerInlineResponse(item));
		}

		private void OnNewInspector(InspectorWindow inspector)
		{
			var mail = inspector.Item;
			bool composing = !mail.Sent;
			string folder = mail.Folder?.Name ?? string.Empty;
			Hook(mail);
			Console.WriteLine("outlook: NewInspector (" + (composing ? "compose" : "read") + ") '" + mail.Subject + "'");
			Raise("NewInspector", e => e.RaiseNewInspector(inspector, folder));
			foreach (var forms in FormsManagers)
			{
				Guard("inspector panes", () => forms.ShowForms(inspector, true, composing));
			}

			inspector.InspectorActivate += () =>
			{
				Raise("InspectorActivate", e => e.RaiseInspectorActivate(inspector, folder));
				foreach (var forms in FormsManagers)
				{
					Guard("inspector panes", () => forms.ActivateWindow(inspector));
				}
			};
			inspector.InspectorDeactivate += () => Raise("InspectorDeactivate", e => e.RaiseInspectorDeactivate(inspector, folder));
			inspector.InspectorClose += () =>
			{
				Console.WriteLine("outlook: InspectorClose '" + mail.Subject + "'");
				Raise("InspectorClose", e => e.RaiseInspectorClose(inspector, folder));
				foreach (var forms in FormsManagers)
				{
					Guard("inspector panes", () => forms.CloseWindow(inspector));
				}
			};
		}

		/// <summary>Passes an item's own events to the add-in's item event classes connected to it.</summary>
		private void Hook(Mail mail)
		{
			if (!_hooked.Add(mail))
			{
				return;
			}

			mail.ItemOpen += (ref bool cancel) => cancel |= ToItem(mail, "Open", (e, a) => e.ProcessOpen(a));
			mail.ItemClose += (ref bool cancel) => cancel |= ToItem(mail, "Close", (e, a) => e.ProcessClose(a));
			mail.ItemSend += (ref bool cancel) => cancel |= ToItem(mail, "Send", (e, a) => e.ProcessSend(a));
			mail.ItemWrite += (ref bool cancel) => cancel |= ToItem(mail, "Write", (e, a) => e.ProcessWrite(a));
			mail.ItemReply += (object response, ref bool cancel) => cancel |= ToItem(mail, "Reply", (e, a) => e.ProcessReply(response, a));
			mail.ItemReplyAll += (object response, ref bool cancel) => cancel |= ToItem(mail, "ReplyAll", (e, a) => e.ProcessReplyAll(response, a));
			mail.ItemForward += (object response, ref bool cancel) => cancel |= ToItem(mail, "Forward", (e, a) => e.ProcessForward(response, a));
			mail.ItemBeforeDelete += (object item, ref bool cancel) => cancel |= ToItem(mail, "BeforeDelete", (e, a) => e.ProcessBeforeDelete(item, a));
			mail.AttachmentList.AttachmentAdd += attachment => ToItem(mail, "AttachmentAdd", (e, a) => e.ProcessAttachmentAdd(attachment));
			mail.AttachmentList.AttachmentRemove += attachment => ToItem(mail, "AttachmentRemove", (e, a) => e.ProcessAttachmentRemove(attachment));
			mail.ItemPropertyChange += name =>
			{
				if (!_userActing)
				{
					Console.WriteLine("item changed: '" + mail.Subject + "' " + name);
				}

				ToItem(mail, "PropertyChange", (e, a) => e.ProcessPropertyChange(name));
			};
		}

		private bool ToItem(Mail mail, string what, Action<ADXOutlookItemEvents, ADXCancelEventArgs> process)
		{
			bool cancel = false;
			foreach (var events in ADXOutlookItemEvents.ConnectedTo(mail))
			{
				var args = new ADXCancelEventArgs();
				Guard("item " + what, () => process(events, args));
				cancel |= args.Cancel;
			}

			return cancel;
		}

		private void Raise(string what, Action<ADXOutlookAppEvents> raise)
		{
			foreach (var events in AppEvents)
			{
				Guard(what, () => raise(events));
			}
		}

		#endregion

		#region Commands

		private void Execute(string line)
		{
			int space = line.IndexOf(' ');
			var verb = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "folder":
					_explorer.CurrentFolder = _app.Namespace.DefaultStore.AllFolders().First(f => string.Equals(f.Name, rest, StringComparison.OrdinalIgnoreCase));
					break;
				case "list":
					int n = 0;
					foreach (var mail in Items())
					{
						Console.WriteLine($"  {++n}. '{mail.Subject}' from {mail.SenderEmailAddress} to {mail.RecipientList.Names(OlMailRecipientType.olTo)}, {mail.AttachmentList.Count} attachment(s){(mail.Sent ? ", sent" : string.Empty)}"
							+ (mail.Properties.Values.TryGetValue("http://schemas.microsoft.com/mapi/proptag/0x10800003", out var icon) ? ", icon " + icon : string.Empty));
					}

					break;
				case "select":
					_explorer.Select(rest.Length == 0 ? new object[0] : new object[] { Find(rest) });
					break;
				case "open":
					var item = rest.Length == 0 ? _explorer.SelectedItems.List.OfType<Mail>().First() : Find(rest);
					Hook(item);
					item.Display();
					break;
				case "new":
					var draft = (Mail)_app.CreateItem(OlItemType.olMailItem);
					Hook(draft);
					draft.Display();
					break;
				case "to":
				case "cc":
				case "bcc":
					var type = verb == "to" ? OlMailRecipientType.olTo : verb == "cc" ? OlMailRecipientType.olCC : OlMailRecipientType.olBCC;
					UserEdit(m =>
					{
						foreach (var address in rest.Split(';').Select(a => a.Trim()).Where(a => a.Length > 0))
						{
							m.RecipientList.Add(address).Type = (int)type;
						}

						m.RecipientList.ResolveAll();
					});
					break;
				case "subject":
					UserEdit(m => m.Subject = rest);
					break;
				case "body":
					UserEdit(m => m.Body = rest);
					break;
				case "attach":
					UserEdit(m => m.AttachmentList.Add(Path.GetFullPath(rest)));
					break;
				case "send":
					var sending = CurrentMail ?? throw new InvalidOperationException("no mail is open in an inspector");
					if (sending.RecipientList.Count == 0)
					{
						// Outlook's Send refuses a mail without recipients before it sends anything (no send events).
						Console.WriteLine("outlook: sending '" + sending.Subject + "' is refused: There must be at least one name or contact group in the To, Cc, or Bcc box.");
						break;
					}

					sending.Send();
					Console.WriteLine(sending.Sent
						? $"sent: '{sending.Subject}' from {sending.SenderEmailAddress} to {sending.RecipientList.Names(OlMailRecipientType.olTo)}, {sending.AttachmentList.Count} attachment(s), body {sending.Body.Length} chars, now in {sending.Folder?.Name}"
						: $"outlook: sending '{sending.Subject}' was cancelled");
					break;
				case "deliver":
					Deliver(rest);
					break;
				case "reply":
				case "replyall":
				case "forward":
					var original = CurrentMail ?? _explorer.SelectedItems.List.OfType<Mail>().FirstOrDefault() ?? throw new InvalidOperationException("no mail is open or selected");
					Console.WriteLine("outlook: " + (verb == "reply" ? "Reply" : verb == "replyall" ? "ReplyAll" : "Forward") + " on '" + original.Subject + "'");
					var response = (Mail)(verb == "reply" ? original.Reply() : verb == "replyall" ? original.ReplyAll() : original.Forward());
					if (response == null)
					{
						Console.WriteLine("outlook: " + verb + " to '" + original.Subject + "' was cancelled");
						break;
					}

					Hook(response);
					response.Display();
					break;
				case "delete":
					var deleting = CurrentMail ?? _explorer.SelectedItems.List.OfType<Mail>().FirstOrDefault() ?? throw new InvalidOperationException("no mail is open or selected");
					var from = deleting.Folder?.Name;
					Console.WriteLine("outlook: BeforeDelete on '" + deleting.Subject + "'");
					deleting.Delete();
					Console.WriteLine(deleting.Folder?.Name == from ? "outlook: deleting '" + deleting.Subject + "' was cancelled"
						: "outlook: '" + deleting.Subject + "' deleted" + (from == null ? string.Empty : " from " + from) + (deleting.Folder == null ? string.Empty : " to " + deleting.Folder.Name));
					if (_explorer.SelectedItems.List.Contains(deleting))
					{
						_explorer.Select(_explorer.SelectedItems.List.Where(i => i != deleting).ToArray());
					}

					break;
				case "signin":
					SignIn(rest);
					break;
				case "close":
					var closing = CurrentMail ?? throw new InvalidOperationException("no mail is open in an inspector");
					closing.Close(rest == "save" ? OlInspectorClose.olSave : OlInspectorClose.olDiscard);
					break;
				case "click":
					var words = rest.Split(' ');
					if (_module == null || !_module.ClickRibbonControl(words[0], words.Length > 1 && words[1] == "pressed", _app.ActiveWindow()))
					{
						Console.WriteLine("ribbon: " + words[0] + (_module == null ? " not clicked: no add-in is loaded" : " is not shown"));
					}

					break;
				case "menu":
					if (_module == null || !_module.ClickCommandBarButton(rest))
					{
						Console.WriteLine("menu: " + rest + (_module == null ? " not clicked: no add-in is loaded" : " is not shown"));
					}

					break;
				case "key":
					var keys = rest.ToUpperInvariant().Split('+').Select(k => k.Trim()).ToList();
					var key = keys.Last() == "BACKSPACE" ? Keys.Back : (Keys)Enum.Parse(typeof(Keys), keys.Last(), true);
					bool handled = _module?.RaiseKeyDown((int)key, keys.Contains("CTRL"), keys.Contains("SHIFT"), keys.Contains("ALT")) ?? false;
					Console.WriteLine("key: " + rest + (handled ? " (shortcut handled)" : string.Empty));
					break;
				case "ribbon":
					foreach (var state in RibbonState())
					{
						Console.WriteLine("ribbon: " + state.Key + " " + state.Value);
					}

					break;
				case "wait":
					Pump(int.Parse(rest));
					break;
				default:
					Console.WriteLine("unknown command: " + verb + " (folder, list, select, open, new, to, cc, bcc, subject, body, attach, send, deliver, reply, replyall, forward, delete, close, signin, click, menu, key, ribbon, wait, quit)");
					break;
			}
		}

		/// <summary>
		/// "deliver FROM | SUBJECT | BODY [| NAME=VALUE | NAME: VALUE ...]": a mail arrives in the Inbox (BODY "@file" is read as
		/// HTML from the file), with the user properties (NAME=VALUE) and internet headers (NAME: VALUE) given after it.
		/// </summary>
		private void Deliver(string rest)
		{
			var parts = rest.Split('|').Select(p => p.Trim()).ToArray();
			var mail = new Mail(_app)
			{
				Sender = new AddressBookEntry(parts[0], parts[0], OlAddressEntryUserType.olSmtpAddressEntry),
				Subject = parts.Length > 1 ? parts[1] : string.Empty,
			};
			var body = parts.Length > 2 ? parts[2] : string.Empty;
			if (body.StartsWith("@"))
			{
				mail.HTMLBody = File.ReadAllText(body.Substring(1));
			}
			else
			{
				mail.Body = body;
			}

			// A mail that reaches Outlook from the internet carries more headers, such as
			// Received, Date and Message-ID. Here the transport headers hold only From, To and
			// Subject, plus any NAME: VALUE fields given. A field such as "X-Id: a=b" counts as a
			// header, since IndexOfAny finds its ':' before the '='.
			var headers = "From: " + parts[0] + "\r\nTo: " + _app.Namespace.DefaultAccount.SmtpAddress + "\r\nSubject: " + mail.Subject + "\r\n";
			foreach (var field in parts.Skip(3).Where(p => p.Length > 0))
			{
				int mark = field.IndexOfAny(new[] { '=', ':' });
				if (mark <= 0)
				{
					throw new ArgumentException("'" + field + "' is neither a user property (NAME=VALUE) nor a header (NAME: VALUE)");
				}

				if (field[mark] == '=')
				{
					// Every user property is added as text, whereas Outlook user properties can
					// also be numbers, dates, yes/no and other types. For example, "Ref=42" gives
					// a text property Ref holding "42".
					mail.UserPropertyList.Add(field.Substring(0, mark).Trim(), OlUserPropertyType.olText).Value = field.Substring(mark + 1).Trim();
				}
				else
				{
					headers += field.Substring(0, mark).Trim() + ": " + field.Substring(mark + 1).Trim() + "\r\n";
				}
			}

			// The internet headers it came with, which Outlook keeps as the transport headers (PR_TRANSPORT_MESSAGE_HEADERS).
			mail.Properties.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E", headers);
			mail.Properties.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001F", headers);

			// The delivered mail's only recipient is the account's own address, whereas a mail
			// Outlook receives lists whoever it was sent to, Cc included.
			mail.RecipientList.Add(_app.Namespace.DefaultAccount.SmtpAddress);
			mail.RecipientList.ResolveAll();
			Hook(mail);
			_app.Deliver(mail);
			Console.WriteLine("outlook: delivered '" + mail.Subject + "' from " + parts[0] + " to the Inbox");
		}

		/// <summary>
		/// "signin PASSWORD" stands in for the add-in's WPF login dialog, which doesn't run under Mono: for the mailbox's
		/// account it does what the dialog's sign-in click does, on the add-in's UI thread (SignInService.SignInWithPassword,
		/// then ILoginStateManager.Next), so that the add-in signs in and keeps the account through its own code.
		/// </summary>
		private void SignIn(string password)
		{
			var address = _app.Namespace.DefaultAccount.SmtpAddress;
			var email = Activator.CreateInstance(AddinType("Melvimex.Mail.EmailAddress"), address);
			var account = AddinCall("Melvimex.Accounts.IAccountRepository", "Find", email) ?? throw new InvalidOperationException("the add-in has no account for " + address);
			Task<bool> click = null;
			AddinCall("Melvimex.Common.Interfaces.IUIController", "RunOnUIThread", (Action)(() => click = LoginClick(account, password)));
			// The real login dialog stays open until the user acts. Here the sign-in is given up
			// after 30 seconds of pumping; a task still running then is printed with the dialog
			// result "none" and the account's current LoginState.
			var until = DateTime.UtcNow.AddSeconds(30);
			while (click != null && !click.IsCompleted && DateTime.UtcNow < until)
			{
				Pump(50);
			}

			var refused = click?.Exception?.GetBaseException();
			Console.WriteLine(refused != null
				? "signin: " + address + " is refused: " + refused.GetType().Name + " " + (refused.GetType().GetProperty("Reason")?.GetValue(refused) ?? refused.Message)
				: "signin: " + address + " " + account.GetType().GetProperty("LoginState").GetValue(account) + " (the login dialog's result: " + (click?.IsCompleted == true ? click.Result.ToString() : "none") + ")");
		}

		private async Task<bool> LoginClick(object account, string password)
		{
			await (Task)AddinCall("Melvimex.Internal.Account.Service.SignInService", "SignInWithPassword", account, password);
			return await (Task<bool>)AddinCall("Melvimex.Accounts.ILoginStateManager", "Next", account, true);
		}

		/// <summary>Calls a method of the add-in's service of the given type, as its code gets it (MelvimexCore.Get).</summary>
		private static object AddinCall(string serviceType, string method, params object[] args)
		{
			var type = AddinType(serviceType);
			var service = AddinType("Melvimex.Common.MelvimexCore").GetMethod("Get").MakeGenericMethod(type).Invoke(null, null);
			try
			{
				return type.GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(service, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		private static Type AddinType(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? throw new InvalidOperationException("the add-in has no " + name);

		private void UserEdit(Action<Mail> edit)
		{
			var mail = CurrentMail ?? throw new InvalidOperationException("no mail is open in an inspector");
			_userActing = true;
			try
			{
				edit(mail);
			}
			finally
			{
				_userActing = false;
			}
		}

		private IEnumerable<Mail> Items() => ((MailFolder)_explorer.CurrentFolder).ItemList.List.OfType<Mail>();

		/// <summary>An item of the explorer's folder by its number in the list or its subject.</summary>
		private Mail Find(string which)
		{
			var items = Items().ToList();
			return int.TryParse(which, out int n) ? items[n - 1]
				: items.FirstOrDefault(m => m.Subject == which) ?? throw new ArgumentException("no item '" + which + "' in " + _explorer.CurrentFolder.Name);
		}

		#endregion

		#region What the add-in did

		/// <summary>Lets the add-in's queued UI work run for a while.</summary>
		private void Pump(int milliseconds)
		{
			if (_module == null)
			{
				Thread.Sleep(milliseconds);
				return;
			}

			var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
			do
			{
				Guard("message loop", System.Windows.Forms.Application.DoEvents);
				Thread.Sleep(10);
			}
			while (DateTime.UtcNow < until);
		}

		/// <summary>Prints the ribbon controls that changed, the panes and windows shown or hidden, and new log lines.</summary>
		private void Report()
		{
			foreach (var state in RibbonState())
			{
				if (!_ribbon.TryGetValue(state.Key, out var before) || before != state.Value)
				{
					Console.WriteLine("ribbon: " + state.Key + " " + state.Value);
					_ribbon[state.Key] = state.Value;
				}
			}

			if (_module != null)
			{
				var open = System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
				foreach (var form in open.Where(f => _shownForms.Add(f)))
				{
					var pane = form as ADXOlForm;
					Console.WriteLine((pane == null ? "window shown: " : pane.InspectorObj != null ? "pane shown in the inspector: " : "pane shown in the explorer: ") + form.GetType().FullName + " '" + form.Text + "'");
				}

				foreach (var form in _shownForms.Where(f => !open.Contains(f)).ToList())
				{
					_shownForms.Remove(form);
					Console.WriteLine((form is ADXOlForm ? "pane hidden: " : "window closed: ") + form.GetType().FullName);
				}
			}

			LogTail(skip: false);
		}

		private IEnumerable<KeyValuePair<string, string>> RibbonState()
		{
			if (_module == null)
			{
				return Enumerable.Empty<KeyValuePair<string, string>>();
			}

			return _module.GetComponents<ADXRibbonCustomControl>().Where(c => !string.IsNullOrEmpty(c.Id)).Select(c => new KeyValuePair<string, string>(c.Id,
				$"visible={c.Visible} enabled={c.Enabled}" + (c is ADXRibbonButton b && b.Pressed ? " pressed" : string.Empty) + " '" + c.Caption + "'"));
		}

		/// <summary>Prints the lines the add-in wrote to its log files in the user's data folder since the last look.</summary>
		private void LogTail(bool skip)
		{
			if (!Directory.Exists(_dataFolder))
			{
				return;
			}

			foreach (var file in Directory.GetFiles(_dataFolder, "melvimex.officeplugin*.log").OrderBy(f => f))
			{
				_logOffsets.TryGetValue(file, out long offset);
				using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
				if (stream.Length < offset)
				{
					offset = 0;
				}

				stream.Seek(offset, SeekOrigin.Begin);
				var text = new StreamReader(stream).ReadToEnd();
				int end = text.LastIndexOf('\n') + 1;
				_logOffsets[file] = offset + System.Text.Encoding.UTF8.GetByteCount(text.Substring(0, end));
				if (!skip)
				{
					foreach (var line in text.Substring(0, end).Split('\n').Where(l => l.Trim().Length > 0))
					{
						Console.WriteLine("log: " + line.TrimEnd('\r'));
					}
				}
			}
		}

		/// <summary>Runs a step; what it throws is printed (a WPF window, which doesn't run under Mono, is named as such).</summary>
		private static void Guard(string what, Action action)
		{
			try
			{
				action();
			}
			catch (System.Exception ex)
			{
				var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
				if (inner is ArgumentException && inner.StackTrace?.Contains("Marshal.ReleaseComObject") == true)
				{
					// The in-memory Outlook's objects are not COM objects, so there is no COM reference to release.
					Console.WriteLine("outlook: " + what + ": the add-in's handler stopped where it released a COM reference to an in-memory object, which is no COM object (Outlook's are)");
					return;
				}

				bool wpf = inner.ToString().Contains("PresentationFramework") || inner.ToString().Contains("PresentationCore") || inner.ToString().Contains("System.Windows.Markup") || inner.ToString().Contains("WindowsFormsIntegration");
				Console.WriteLine((wpf
					? "addin: " + what + " reaches a WPF window, which does not run under Mono (" + inner.GetType().Name + ": " + inner.Message + ")"
					: "error: " + what + ": " + inner.GetType().Name + ": " + inner.Message)
					+ (Environment.GetEnvironmentVariable("OUTLOOKHOST_TRACE") == "1" ? "\n" + inner : string.Empty));
			}
		}

		#endregion
	}
}
