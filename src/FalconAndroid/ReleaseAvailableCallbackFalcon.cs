/*
 * Holds the dialog delegate that CloudLogService calls when a new release is available.
 */
using System.Threading.Tasks;

namespace FalconAndroid
{
    public interface ReleaseAvailableCallbackFalcon
    {
        public delegate Task DisplayAlert(string title, string releaseNotes, string v, string m = null);
    }
}
