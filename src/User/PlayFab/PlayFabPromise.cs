/*
 * Task completion source for PlayFab calls that turns a PlayFabError into a typed exception on the
 * task, so code awaiting it can catch connection, limit, ban and missing-account failures
 * separately.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using PlayFab;

namespace ElteVan.Mimicry.User.PlayFab
{
    public class PlayFabPromise<T> : TaskCompletionSource<T>
    {
        public void SetError(PlayFabError error)
        {
            // Each case faults the task once; NoResultsFound counts as a connection error, and
            // function memory or failure codes count as limit errors; a ban also dispatches
            // LocalPlayerBanned after faulting.
            switch (error.Error) {
                case PlayFabErrorCode.ConnectionError:
                case PlayFabErrorCode.NoResultsFound:
                    SetException(new ConnectionErrorException(error));
                    break;
                case PlayFabErrorCode.FunctionOutOfMemory:
                case PlayFabErrorCode.FunctionFailed:
                case PlayFabErrorCode.LimitExceeded:
                case PlayFabErrorCode.MaxItemInstances:
                    SetException(new LimitExceededException(error));
                    break;
                case PlayFabErrorCode.AccountBanned:
                    SetException(new AccountBannedException(error));
                    EventBus.Dispatch(new LocalPlayerBanned());
                    break;
                case PlayFabErrorCode.AccountNotFound:
                    SetException(new AccountNotFoundException(error));
                    break;
                default:
                    SetException(new PlayFabException(error));
                    break;
            }
        }
    }
}
