using System;

namespace HomeWorking.Universals
{
    /// <summary>
    /// Events between windows; the payload travels as the sender, as in OfficeSceneManager.
    /// </summary>
    public class EventExpress
    {
        public static EventExpress Instance { get; } = new EventExpress();

        /// <summary>
        /// Open the chat with a contact; the sender is the contact's id.
        /// </summary>
        public event EventHandler SendMsg;

        /// <summary>
        /// A call's state; the sender is the state text.
        /// </summary>
        public event EventHandler VoiceState;

        /// <summary>
        /// A call's outcome for that contact's chat; the sender is a Tuple of the contact's id,
        /// the text and the state (0 refused or failed, 1 connected).
        /// </summary>
        public event EventHandler VoiceCallReminding;

        public void SendMsgInvoke(string uid)
        {
            SendMsg?.Invoke(uid, null);
        }

        public void VoiceStateInvoke(string state)
        {
            VoiceState?.Invoke(state, null);
        }

        public void VoiceCallRemindingInvoke(string uid, string text, int state)
        {
            VoiceCallReminding?.Invoke(new Tuple<string, string, int>(uid, text, state), null);
        }
    }
}
