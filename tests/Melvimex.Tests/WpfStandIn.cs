using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace Melvimex.Tests
{
	/// <summary>
	/// Mono has no WPF: as on the Outlook host stand-in, the add-in's classes that derive from WPF types load against the
	/// stand-ins in wpf-stand-in/ (stubs/PresentationFramework, stubs/PresentationCore). A WPF member still doesn't run.
	/// </summary>
	internal static class WpfStandIn
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			var folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(WpfStandIn).Assembly.CodeBase).LocalPath), "wpf-stand-in");
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
			{
				var name = new AssemblyName(args.Name).Name;
				var file = Path.Combine(folder, name + ".dll");
				return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
					?? (File.Exists(file) ? Assembly.LoadFrom(file) : null);
			};
		}
	}
}
