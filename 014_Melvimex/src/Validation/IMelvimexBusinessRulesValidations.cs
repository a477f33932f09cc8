using Melvimex.Preferences;

namespace Melvimex.Validation;

/// <summary>
/// Preferences move in both directions between these rules and MelvimexValidationPreferences.
/// </summary>
public interface IMelvimexBusinessRulesValidations
{
    void ApplyPreferences(MelvimexValidationPreferences preferences);

    void FillPreferences(MelvimexValidationPreferences preferences);
}
