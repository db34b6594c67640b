/*
 * Gives activation classes one shared callback for offline-activation progress; subclasses call
 * UpdateOfflineActivateStatus, which passes the status and message on only when a listener is
 * attached.
 */
using System;

namespace BRIREREL
{
    public class BRIRERELActivationBase
    {
        public Action<BRIRERELOfflineActivateStatus, string> OnOfflineActivateStatusChanged;

        protected void UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus status, string message)
        {
            if(OnOfflineActivateStatusChanged != null)
            {
                OnOfflineActivateStatusChanged(status, message);
            }
        }
    }

}
