/*
 * Watches how an email body changes while it is edited and asks the message's validation to
 * revalidate the envelope when the text has changed enough. Callers feed each body snapshot
 * through AddBody and then call ValidateIfNeeded. A jump in trimmed length at or above the
 * configured threshold revalidates at once and makes the latest body the new baseline. A smaller
 * change arms a one-shot timer instead, which is restarted on every further call, so revalidation
 * happens only after the editing pauses for the configured number of seconds.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using static System.Math;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageBodyValidation
    {
        public MelvimexMessageBodyValidation(IMelvimexMessageOutlookEmail message)
        {
            _message = message;
            _characterDifferenceCountToFlag = SystemConfigurationFacade.CurrentValue.CharacterDifferenceToValidate;
            _secondsToAutoValidate = SystemConfigurationFacade.CurrentValue.SecondsToWaitToValidateBodyChanges;
        }

        // Constructor used for testing purposes
        public MelvimexMessageBodyValidation(int characterDifferenceToFlag, int secondsToAutoValidate)
        {
            _characterDifferenceCountToFlag = characterDifferenceToFlag;
            _secondsToAutoValidate = secondsToAutoValidate;
        }

        public void AddBody(string body)
        {
            if (body != null)
            {
                // Only the first non-null body becomes the baseline; null snapshots are ignored
                // entirely.
                if (_firstBody == null)
                {
                    _firstBody = FormatBody(body);
                }
                _latestBody = FormatBody(body);
            }
        }

        public void ValidateIfNeeded()
        {
            if (IsValidationNowNeeded())
            {
                ValidateAndResetTimer();
            }
            else
            {
                InitializeTimerForDelayedBodyValidation();
            }
        }

        /// <summary>
        /// Acts as a debounce: each call pushes the pending delayed check back by the full
        /// interval.
        /// </summary>
        private void InitializeTimerForDelayedBodyValidation()
        {
            if (_timeSinceLastValidation == null)
            {
                _timeSinceLastValidation = new System.Timers.Timer();
                _timeSinceLastValidation.Start();
                _timeSinceLastValidation.Interval = _secondsToAutoValidate * 1000;
                // One-shot, so the timer fires once per quiet period and is then discarded in the
                // elapsed handler.
                _timeSinceLastValidation.AutoReset = false;
                _timeSinceLastValidation.Elapsed += TimeSinceLastValidation_Elapsed;
            }
            else
            {
                _timeSinceLastValidation.Stop();
                _timeSinceLastValidation.Start();
            }
        }

        /// <summary>
        /// Compares only trimmed lengths, so an edit that keeps the length the same is never
        /// flagged here. Example: baseline 100 characters, threshold 50, latest 160 gives a
        /// difference of 60, so this returns true and the latest body becomes the new baseline.
        /// </summary>
        internal bool IsValidationNowNeeded()
        {
            bool isValidationNeeded = false;
            if (_firstBody != null && _latestBody != null && _latestBody != _firstBody)
            {

                if (!_firstBodyLength.HasValue)
                {
                    _firstBodyLength = _firstBody.Trim().Length;
                }
                _latestBodyLength = _latestBody.Trim().Length;

                if (Abs(_latestBodyLength.Value - _firstBodyLength.Value) >= _characterDifferenceCountToFlag)
                {
                    isValidationNeeded = true;
                    ResetAfterValidation();
                }
            }

            return isValidationNeeded;
        }

        private static string FormatBody(string body)
        {
            // "\r\n" is replaced before the single characters, so "A\r\nB" becomes "a b" rather
            // than "a  b".
            string bodyToLower = body.ToLower();
            string charactersRemoved = RemoveControlChars(bodyToLower);
            return charactersRemoved.Trim();
        }

        private static string RemoveControlChars(string body)
        {
            return body
                .Replace("\r\n", " ")
                .Replace("\n", " ")
                .Replace("\r", " ")
                .Replace("\t", " ");
        }

        private void ResetAfterValidation()
        {
            // The latest body becomes the baseline, so later differences are measured from the
            // last revalidated text.
            _firstBodyLength = _latestBodyLength;
            _latestBodyLength = null;
            _firstBody = _latestBody;
            _latestBody = null;
        }

        private void TimeSinceLastValidation_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Clearing the reference makes the next delayed request create a new timer.
            _timeSinceLastValidation = null;
            // Revalidates only if a smaller change was measured and not yet consumed; a zero
            // length difference does nothing.
            if (_latestBodyLength.HasValue &&
                (!_firstBodyLength.HasValue || Abs(_latestBodyLength.Value - _firstBodyLength.Value) > 0))
            {
                ResetAfterValidation();
                _message.Validation.RevalidateEnvelope();
            }
        }

        private void ValidateAndResetTimer()
        {
            if (_timeSinceLastValidation != null)
            {
                // A pending delayed check is pushed back because revalidation happens right now.
                _timeSinceLastValidation.Stop();
                _timeSinceLastValidation.Start();
            }

            _message.Validation.RevalidateEnvelope();
        }

        #region Constants
        private readonly int _characterDifferenceCountToFlag;
        #endregion
        private Int32? _firstBodyLength = null;
        private Int32? _latestBodyLength = null;
        private string _firstBody = null;
        private string _latestBody = null;
        readonly Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail _message;
        private readonly int _secondsToAutoValidate;
        private System.Timers.Timer _timeSinceLastValidation;
    }
}
