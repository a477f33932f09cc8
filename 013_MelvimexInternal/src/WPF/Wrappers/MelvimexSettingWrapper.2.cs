/*
 * Binds one boolean account setting for display and editing. Reads come from the setting snapshot
 * given at construction, optionally combined with a local override; writes go back through the
 * account settings item. Any change on the item re-announces all three properties.
 */
namespace Melvimex.Internal.WPF.Wrappers;

using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;

#pragma warning disable CA1001
public class MelvimexSettingWrapper : WrapperBase<MelvimexAccountSettings>
#pragma warning restore CA1001
{
    /// <summary>
    /// Null means no override. When set, it can only turn Value off, never on.
    /// </summary>
    private readonly bool? _localValue;
    private readonly MelvimexAccountSettingBool _setting;

    public MelvimexSettingWrapper(IMelvimexAccountSettings item, Dispatcher dispatcher, MelvimexAccountSettingBool setting, bool? localValue = null) : base(item as MelvimexAccountSettings, dispatcher)
    {
        _setting = setting;
        _localValue = localValue;
    }

    public bool Default
    {
        get { return _setting.Default; }
        // Writes the key and the snapshot's current value, with the new value in the third
        // argument.
        set { Item.SetSetting(_setting.Key, _setting.Value, value); }
    }

    public bool Forced
    {
        get { return _setting.Forced; }
    }

    public bool Value
    {
        get
        {
            if (!_localValue.HasValue)
            {
                return _setting.Value;
            }

            // Both must be true; for example, a setting value of true with an override of false
            // reads as false.
            return _setting.Value && _localValue.Value;
        }
        // Writing Value passes false as the third argument, which is the argument the Default
        // setter fills.
        set { Item.SetSetting(_setting.Key, value, false); }
    }

    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertiesChanged(nameof(Default), nameof(Value), nameof(Forced));
    }
}
