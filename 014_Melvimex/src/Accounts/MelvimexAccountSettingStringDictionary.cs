/*
 * String-dictionary account setting whose text form is JSON.
 */
namespace Melvimex.Accounts
{
    using Melvimex.Collections;

    public class MelvimexAccountSettingStringDictionary : MelvimexAccountSettingBase<SerializableStringDictionary>
    {
        public MelvimexAccountSettingStringDictionary(string key)
            : base(key)
        {
        }

        public override string ValueString
        {
            // A null Value reads as an empty object, '{}'.
            get => (this.Value ?? new SerializableStringDictionary()).ToJsonString();
            set => this.Value = SerializableStringDictionary.FromJsonString(value);
        }

        public override bool SetDefault()
        {
            // Reports a change unless the value was already empty and marked default; unlike the
            // bool setting, this also marks the setting loaded.
            bool changed = this.ValueString != "{}" || !this.Default;
            this.Default = true;
            this.Forced = false;
            this.Loaded = true;
            this.ValueString = "{}";
            return changed;
        }
    }
}
