namespace Melvimex.OfficePlugin.Models.Mapi
{
    /// <summary>
    /// The value of a MAPI property on a mail, with the definition it was read or is written by.
    /// </summary>
    public class MapiProperty
    {
        public MapiPropertyDefinition MapiPropertyDefinition { get; set; }

        public string Value { get; set; }
    }
}
