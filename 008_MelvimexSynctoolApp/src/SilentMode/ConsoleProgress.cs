/*
 * Draws a one-line console progress display: a status label, a 20-block bar, a percentage and a
 * spinning character. Status and progress reports from the base class only store the latest values
 * through Interlocked. A one-shot timer redraws every eighth of a second and then rearms itself.
 * The timer starts only when console output is not redirected. Dispose takes the same lock as the
 * timer, marks the display finished and prints the status followed by " Done.". UpdateText
 * rewrites only the changed tail of the line, using backspaces.
 */
using System;
using Melvimex.Synctool.Worker.Common;
using System.Text;
using System.Threading;

namespace Melvimex.Synctool.App.SilentMode
{
    public class ConsoleProgress : SyncProgress, IDisposable
    {
        /// <summary>
        /// Spinner frames, advanced by one on each redraw.
        /// </summary>
        private const string _animation = @"|/-\";
        private const int _blockCount = 20;
        private const int _statusCount = 30;

        private string _currentText = string.Empty;
        /// <summary>
        /// 1/8 s = 125 ms between redraws.
        /// </summary>
        private readonly TimeSpan _animationInterval = TimeSpan.FromSeconds(1.0 / 8);

        private readonly Timer _timer;
        private int _animationIndex = 0;
        private double _currentProgress = 0;
        private bool _disposed = false;
        private string _status;

        public ConsoleProgress(string startStatus, ISyncLogger logger, ISyncAnalytics analytics) : base(logger, analytics)
        {
            SetStatus(startStatus);
            // The timer is created without a due time, so it stays idle until ResetTimer arms it.
            _timer = new Timer(TimerHandler);

            if (!Console.IsOutputRedirected)
            {
                ResetTimer();
            }
        }

        public void Dispose()
        {
            // Locking on _timer, as TimerHandler does, lets a redraw in progress finish before the
            // final text, and any later tick sees _disposed and returns.
            lock (_timer)
            {
                _disposed = true;
                UpdateText(_status+" Done.");
            }
        }

        protected override void OnError(ProgressErrorLogData error)
        {
            base.OnError(error);
            SetStatus(error.Message);
        }

        protected override void OnReport(double value)
        {
            base.OnReport(value);
            // Clamps to 0..1 so the bar never has more than 20 or fewer than 0 blocks; for example
            // 1.3 becomes 1 and -0.2 becomes 0.
            value = Math.Max(0, Math.Min(1, value));
            Interlocked.Exchange(ref _currentProgress, value);
        }

        protected override void OnStatus(ProgressLogData status)
        {
            base.OnStatus(status);
            SetStatus(status.Message);
        }

        private void ResetTimer()
        {
            // A period of -1 ms makes this a single shot; TimerHandler rearms only after drawing,
            // so callbacks cannot pile up behind a slow console.
            _timer.Change(_animationInterval, TimeSpan.FromMilliseconds(-1));
        }

        private void SetStatus(string text)
        {
            // A 35-character status becomes its first 28 characters plus "..", then ":" makes 31.
            // A short status such as "Busy" becomes "Busy:" padded to 31, so the bar always starts
            // in the same column.
            if (text.Length > _statusCount)
            {
                text = text.Substring(0, _statusCount - 2) + "..";
            }

            text += ":";
            text = text.PadRight(_statusCount+1);

            Interlocked.Exchange(ref _status, text);
        }


        private void TimerHandler(object state)
        {
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                // At progress 0.57 this gives 11 '#' blocks, 9 '-' blocks and "57%".
                var progressBlockCount = (int)(_currentProgress * _blockCount);
                var percent = (int)(_currentProgress * 100);
                var text = _status+" " +
                    string.Format("[{0}{1}] {2,3}% {3}",
                        new string('#', progressBlockCount), new string('-', _blockCount - progressBlockCount),
                        percent,
                        _animation[_animationIndex++ % _animation.Length]);
                UpdateText(text);

                ResetTimer();
            }
        }

        /// <summary>
        /// _currentText must always equal what is on screen, or the backspace counts below erase
        /// the wrong characters.
        /// </summary>
        private void UpdateText(string text)
        {
            // Get length of common portion
            int commonPrefixLength = 0;
            // If only the spinner changed, the shared prefix is everything but the last character,
            // so one backspace and one character are written.
            int commonLength = Math.Min(_currentText.Length, text.Length);
            while (commonPrefixLength < commonLength && text[commonPrefixLength] == _currentText[commonPrefixLength])
            {
                commonPrefixLength++;
            }

            // Backtrack to the first differing character
            StringBuilder outputBuilder = new StringBuilder();
            outputBuilder.Append('\b', _currentText.Length - commonPrefixLength);

            // Output new suffix
            outputBuilder.Append(text.Substring(commonPrefixLength));

            // If the new text is shorter than the old one: delete overlapping characters
            int overlapCount = _currentText.Length - text.Length;
            // When the new line is shorter, spaces blank out the leftover old characters, and the
            // same number of backspaces returns the cursor to the end of the new text.
            if (overlapCount > 0)
            {
                outputBuilder.Append(' ', overlapCount);
                outputBuilder.Append('\b', overlapCount);
            }

            Console.Write(outputBuilder);
            _currentText = text;
        }
    }
}
