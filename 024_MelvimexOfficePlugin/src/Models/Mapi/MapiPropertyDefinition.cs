namespace Melvimex.OfficePlugin.Models.Mapi
{
    /// <summary>
    /// A named MAPI property: its short name and the schema name PropertyAccessor addresses it by.
    /// </summary>
    public class MapiPropertyDefinition
    {
        public string Name { get; set; }

        public string Schema { get; set; }
    }
}
