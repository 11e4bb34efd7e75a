/*
 * Sends an SMS confirmation code to a guest's phone through the SailPlay sender client, keeps the
 * code returned by the server, and checks the code the cashier types against it. After a
 * successful send, a BackgroundWorker counts down 30 seconds and reports each second and a final 0
 * to the timer callback. A new send is refused while the countdown runs. SmsCodeCheck returns
 * false until a send has succeeded, and Dispose releases the worker.
 */
using Plugin.SailPlay.App.Extensions;
using Serilog;
using System;
using System.ComponentModel;
using System.Threading;

namespace Plugin.SailPlay.App.Helpers
{
    internal sealed class SailPlaySmsHelper : IDisposable
    {
        #region Private

        /// <summary>
        /// Invoked from the worker's background thread with 30, 29 … 1 and then 0, so a UI receiver
        /// must marshal the value itself.
        /// </summary>
        private readonly Action<int> _timerAction;

        private readonly BackgroundWorker _countdownBackgroundWorker;

        private int _secondsBeforeSending;

        /// <summary>
        /// Code from the last successful send. It stays empty until then, and a failed send leaves
        /// the previous code in place.
        /// </summary>
        private string _code;

        #endregion Private

        #region Constructors

        public SailPlaySmsHelper(Action<int> timerAction)
        {
            _timerAction = timerAction;

            _countdownBackgroundWorker = new BackgroundWorker();

            _code = string.Empty;
        }

        #endregion Constructors

        #region Private - Methods

        private void CountdownAction(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Each run restarts the countdown at 30 seconds.
                _secondsBeforeSending = 30;

                // With nothing in this class setting e.Cancel, the loop ends after 30 one-second
                // ticks.
                while (_secondsBeforeSending > 0 || e.Cancel)
                {
                    _timerAction?.Invoke(_secondsBeforeSending);

                    Thread.Sleep(TimeSpan.FromSeconds(1));

                    _secondsBeforeSending--;
                }
            }
            catch (Exception e1)
            {
                Serilog.Log.Error(e1, e1.Message);
            }
            finally
            {
                try
                {
                    // The final 0 is sent even when the loop threw, so the receiver can reset its
                    // countdown display.
                    _timerAction?.Invoke(0);
                }
                catch (Exception e1)
                {
                    Serilog.Log.Error(e1, e1.Message);
                }

                if (_countdownBackgroundWorker != null)
                {
                    // The handler is removed after each run because each send adds it again.
                    // Without this, the second send would run the countdown twice.
                    _countdownBackgroundWorker.DoWork -= CountdownAction;
                }
            }
        }

        #endregion Private - Methods

        #region Public - Methods

        public void SendAndGetSmsCode(string phone)
        {
            try
            {
                // The worker is busy for the whole 30-second countdown, and a send attempt during
                // that time only shows an error.
                if (_countdownBackgroundWorker?.IsBusy == true)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_is_not_available_for_sending_at_moment"));
                    return;
                }

                var responce = PluginContext.SenderClient.SendSmsCode(phone);

                // A missing response body counts as a failed send.
                if (responce.Data?.Status == Clients.SailPlay.Enums.ResponceStatus.Ok)
                {
                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_sms_code_sent"));

                    _code = responce.Data.SmsCode;

                    // The handler is attached just before starting the worker, and CountdownAction
                    // detaches it when the run ends.
                    _countdownBackgroundWorker.DoWork += CountdownAction;
                    _countdownBackgroundWorker.RunWorkerAsync();
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);

                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
            }
        }

        public bool SmsCodeCheck(string code)
        {
            try
            {
                // Without a stored code, every input is rejected with no message.
                if (string.IsNullOrWhiteSpace(_code))
                {
                    return false;
                }

                // Only 4-character input is compared. Any other length, such as "123" while the
                // cashier is still typing, returns false with no message.
                if (code?.Length == 4)
                {
                    if (code == _code)
                    {
                        PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_code_confirmed"));
                        return true;
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_sms_code"));
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            return false;
        }

        /// <summary>
        /// Releases only the countdown worker; the stored code remains until the object is dropped.
        /// </summary>
        public void Dispose()
        {
            _countdownBackgroundWorker?.Dispose();
        }

        #endregion Public - Methods
    }
}
