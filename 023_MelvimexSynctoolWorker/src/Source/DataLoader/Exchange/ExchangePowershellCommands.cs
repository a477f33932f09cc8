/*
 * Holds two result carriers for Exchange PowerShell calls: a typed item list whose success flag
 * starts true and whose list starts empty, and a raw PowerShell result with its error records,
 * exception, success flag and returned objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
	internal class ResultList<T>
	{
		public bool IsSuccess { get; set; } = true;
		public List<T> Items { get; set; } = new List<T>();
	}

	internal class PSResult
	{
		public List<ErrorRecord> Errors { get; set; }
		public Exception Exception { get; set; }
		public bool IsSucces { get; set; }
		public Collection<PSObject> Results { get; set; }
	}
}
