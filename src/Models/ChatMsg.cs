/*
 * Carries one chat message: sender id, send time and text mapped from JSON, plus MsgType, which
 * has no JsonProperty. Every setter stores the value and then calls RaisePropertyChanged for that
 * property.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class ChatMsg : ViewModelBase
    {
        private string userID;
        private string sendTime;
        private string msg;
        private string msgType;

        [JsonProperty(PropertyName = "sUserID")]
        public string UserID
        {
            get { return userID; }
            set
            {
                this.userID = value;
                this.RaisePropertyChanged(() => this.UserID);
            }
        }

        [JsonProperty(PropertyName = "sSendTime")]
        public string SendTime
        {
            get { return sendTime; }
            set
            {
                // Kept as the raw string from sSendTime with no parsing, so any date handling is
                // left to the caller.
                this.sendTime = value;
                this.RaisePropertyChanged(() => this.SendTime);
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty(PropertyName = "sMessage")]
        public string Msg
        {
            get { return msg; }
            set
            {
                this.msg = value;
                this.RaisePropertyChanged(() => this.Msg);
            }
        }
        /// <summary>
        /// 消息类型
        /// </summary>
        public string MsgType
        {
            get { return msgType; }
            set
            {
                // With no JsonProperty, Newtonsoft.Json reads and writes this under the key
                // MsgType.
                this.msgType = value;
                this.RaisePropertyChanged(() => this.MsgType);
            }
        }

    }
}
