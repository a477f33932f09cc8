/*
 * Base for a keyed account setting that keeps a typed Value plus Default, Forced and Loaded flags;
 * subclasses define the string form and what resetting to default means.
 */
namespace Melvimex.Accounts
{
    public abstract class MelvimexAccountSettingBase<T> : IMelvimexAccountSetting
    {
        public abstract string ValueString { get; set; }

        public bool Default { get; set; }

        public bool Forced { get; set; }

        public string Key { get; }

        public bool Loaded { get; set; }

        public T Value { get; set; }

        public MelvimexAccountSettingBase(string key)
        {
            this.Key = key;
        }

        public abstract bool SetDefault();
    }
}
