/*
 * Contract for turning a HashableValue into a short hash string.
 */
namespace Melvimex.Analytics;

public interface IAnalyticsHashing
{
    string? HashValuesAsNeeded(HashableValue hashableValue);
}
