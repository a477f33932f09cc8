/*
 * One keyed account setting whose value is held as a string, with default, forced and loaded
 * flags.
 */
namespace Melvimex.Accounts
{
    public interface IMelvimexAccountSetting
    {
        bool Default { get; set; }

        bool Forced { get; set; }

        string Key { get; }

        bool Loaded { get; set; }

        string ValueString { get; set; }

        bool SetDefault();
    }
}
