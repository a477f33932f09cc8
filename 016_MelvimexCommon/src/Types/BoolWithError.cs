/*
 * Wraps a pass/fail result that carries an error value only on failure, and converts implicitly to
 * bool, from bool and from the error type so callers can test it like a plain boolean.
 */
namespace Melvimex.Common.Types
{
    /// <summary>
    /// Class so we get extra information in error cases, but without losing the simplicity of
    /// returning a true/false
    /// </summary>
    public class BoolWithError<TError>
    {
        private readonly TError _error;
        private readonly bool _value;

        public TError Error => _error;

        public bool Value => _value;

        /// <summary>
        /// Success case: Error stays at the type's default.
        /// </summary>
        public BoolWithError()
        {
            _value = true;
            _error = default;
        }

        public BoolWithError(TError error)
        {
            _value = false;
            _error = error;
        }

        public static implicit operator bool(BoolWithError<TError> other)
        {
            return other.Value;
        }

        public static implicit operator BoolWithError<TError>(bool other)
        {
            if (other)
                return new BoolWithError<TError>();
            // False becomes a failure whose Error is default, so a failed result may hold no error
            // details.
            return new BoolWithError<TError>(default);
        }

        public static implicit operator BoolWithError<TError>(TError error)
        {
            return new BoolWithError<TError>(error);
        }
    }
}
