/*
 * Wraps Task.Delay so another caller can end a wait early through StopWaiting. The delay and the
 * stop share the single _tokenSource field, and each delay replaces it, so only the latest delay
 * can be cancelled.
 */
namespace MembershipServicesClient
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class CancellableWait
    {
        private CancellationTokenSource _tokenSource;

        public async Task<bool> CancellableDelay(int msecs)
        {
            _tokenSource = new CancellationTokenSource();

            CancellationToken token = _tokenSource.Token;
            try
            {
                await Task.Delay(msecs, token);
                if (_tokenSource != null)
                { 
                    _tokenSource.Dispose();
                    _tokenSource = null;
                }
                return true;
            }
            catch (OperationCanceledException)
            {
                // Completion and cancellation both return true, so the result does not tell
                // whether the wait was cut short.
                return true;
            }
            finally
            {
            }
        }

        public void StopWaiting()
        {
            if (_tokenSource != null)
            {
                _tokenSource.Cancel(true);
                _tokenSource.Dispose();
                _tokenSource = null;
            }
        }

        public void Close()
        {
            if (_tokenSource != null)
            {
                _tokenSource.Dispose();
                _tokenSource = null;
            }
        }
    }
}
