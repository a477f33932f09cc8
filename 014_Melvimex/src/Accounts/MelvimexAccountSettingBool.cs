/*
 * Boolean account setting stored as lowercase text.
 */
namespace Melvimex.Accounts
{
    using System;

    public class MelvimexAccountSettingBool : MelvimexAccountSettingBase<bool>
    {
        public MelvimexAccountSettingBool(string key)
            : base(key)
        {
        }

        public override string ValueString
        {
            // Yields 'true' or 'false', lowercased from bool.ToString.
            get => this.Value.ToString().ToLower();

            // Only 'true' in any casing gives true; null or any other text gives false.
            set => this.Value = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public override bool SetDefault()
        {
            // Reports a change if the value was not already false or the setting was not yet
            // marked default; Loaded is left unchanged.
            var changed = this.ValueString != false.ToString().ToLower() || !this.Default;
            this.Default = true;
            this.Forced = false;
            this.ValueString = false.ToString().ToLower();
            return changed;
        }
    }
}
