namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// One user or organization setting.
    /// </summary>
    public class EntitySetting
    {
    }
}
