using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace Melvimex.Core.Config;

// abstract classes (i.e. classes that cannot be instantiated on their own but must have some concrete class derived from this) are not serializable so a non abstract base class is made on purpose
// this class is also not made partial, because would not be usefull or necessary
public class MelvimexConfigBase
{
  #region ctor
  public MelvimexConfigBase()
  {
    // Runs before a derived constructor body, so values set there override these defaults.
    SetPropertyDefaults();
  }
  #endregion

  #region protected functions

  // calling this virtual function in the base class constructor is one of the few exceptions to the rule that you don't want to call virtuals in ctors, because in this case it does not make sense to derive from this class and override the functionality
  protected virtual void SetPropertyDefaults()
  {
    // Each property is handled separately; one failing property is logged and the rest still get
    // defaults.
    GetType().GetProperties().Map(p =>
    {
      try
      {
        var attr = p
            .GetCustomAttributes(typeof(DefaultValueAttribute), false)
            .FirstOrDefault() as DefaultValueAttribute;
        if (attr != null)
        {
          var defaultValue = attr.Value;
          // A null default is assigned directly; on a non-nullable value-type property SetValue
          // throws and is logged.
          if (defaultValue == null || defaultValue.GetType() == p.PropertyType)
          {
            p.SetValue(this, defaultValue);
          }
          else
          {
            TypeConverter scf = TypeDescriptor.GetConverter(p.PropertyType);
            // A default of an unconvertible type is skipped, leaving the property at its type's
            // default.
            if (scf.CanConvertFrom(defaultValue.GetType()))
            {
              p.SetValue(this, scf.ConvertFrom(defaultValue));
            }
          }
        }
      }
      catch (System.Exception exception)
      {
        Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(exception);
      }
    });
  }

  #endregion
}
