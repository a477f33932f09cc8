/*
 * Exposes one boolean account setting, captured at construction, on top of
 * MelvimexAccountSettings. Reads come from that captured setting object and writes go through
 * Item.SetSetting. Any item property change re-raises all three properties.
 */
using System.Windows.Threading;

using Melvimex.Accounts;
using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <inheritdoc/>
    public class MelvimexSettingWrapper : WrapperBase<MelvimexAccountSettings>
    {
        /// <summary>
        /// Writing Default passes the setting's current Value along with it. Writing Value always
        /// passes false for Default.
        /// </summary>
        public bool Default { get => _setting.Default; set => Item.SetSetting(_setting.Key, _setting.Value, value); }
        public bool Forced => _setting.Forced;
        public bool Value
        {
            // A local value can only narrow the result: setting true with local false reads false.
            // Without a local value, the setting's own value is used.
            get => _localValue.HasValue ? _setting.Value && _localValue.Value : _setting.Value;
            set => Item.SetSetting(_setting.Key, value, false);
        }

        private readonly bool? _localValue;
        private readonly MelvimexAccountSettingBool _setting;

        /// <inheritdoc/>
        public MelvimexSettingWrapper(Models.Interfaces.IMelvimexAccountSettings item, Dispatcher dispatcher, MelvimexAccountSettingBool setting, bool? localValue = null) : base(item as MelvimexAccountSettings, dispatcher)
        {
            _setting = setting;
            _localValue = localValue;
        }

        /// <inheritdoc/>
        protected override void Item_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            OnPropertiesChanged(nameof(Default), nameof(Value), nameof(Forced));
        }
    }
}
