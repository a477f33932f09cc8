// Stand-in for Office's shared object model (Microsoft.Office.Core): only the members the add-in calls.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    /// <summary>The ribbon control a ribbon callback is raised for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>The add-ins loaded into the host application.</summary>
    public interface COMAddIns
    {
        int Count { get; }
        COMAddIn Item(ref object Index);
    }

    public interface COMAddIn
    {
        string Description { get; set; }
        bool Connect { get; set; }
    }

    public interface LanguageSettings
    {
        int get_LanguageID(MsoAppLanguageID Id);
    }

    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall,
        msoLanguageIDUI,
        msoLanguageIDHelp,
    }

    /// <summary>In-memory ribbon control a host hands to ribbon callbacks.</summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context = null, string tag = null)
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }

    /// <summary>In-memory add-in entry.</summary>
    public class ComAddInEntry : COMAddIn
    {
        public ComAddInEntry(string description, bool connect)
        {
            Description = description;
            Connect = connect;
        }

        public string Description { get; set; }
        public bool Connect { get; set; }
    }

    /// <summary>In-memory list of add-ins, 1-based by position or looked up by description.</summary>
    public class ComAddInList : COMAddIns
    {
        public List<COMAddIn> Entries { get; } = new List<COMAddIn>();

        public int Count => Entries.Count;

        public COMAddIn Item(ref object Index)
        {
            if (Index is string name)
            {
                return Entries.Find(a => a.Description == name) ?? throw new System.ArgumentException("No add-in named " + name);
            }

            return Entries[System.Convert.ToInt32(Index) - 1];
        }
    }

    /// <summary>In-memory language settings: one language id for every kind.</summary>
    public class LanguageSettingsData : LanguageSettings
    {
        public LanguageSettingsData(int languageId)
        {
            LanguageId = languageId;
        }

        public int LanguageId { get; set; }

        public int get_LanguageID(MsoAppLanguageID Id) => LanguageId;
    }
}
