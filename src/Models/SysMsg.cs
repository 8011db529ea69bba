/*
 * Holds one system message: its type, text, an application description and a send time, each
 * mapped from a JSON key, with every setter raising RaisePropertyChanged after storing the value.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class SysMsg : ViewModelBase
    {
        private string msgType;
        private string msg;
        private string authorityDetails;
        private string msgTime;


        /// <summary>
        /// 消息类型 0提示 1进入会议室申请 
        /// </summary>
        [JsonProperty(PropertyName = "sMessageType")]
        public string MsgType
        {
            get { return msgType; }
            set
            {
                // The type arrives as a string, so the 0 and 1 codes in the summary are matched as
                // "0" and "1"; other values are stored as given.
                this.msgType = value;
                this.RaisePropertyChanged(() => this.MsgType);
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
        /// 申请说明
        /// </summary>
        [JsonProperty(PropertyName = "sAuthorityDetails")]
        public string AuthorityDetails
        {
            get { return authorityDetails; }
            set
            {
                // Filled from sAuthorityDetails; it may be absent, leaving null, for messages that
                // carry no request text.
                this.authorityDetails = value;
                this.RaisePropertyChanged(() => this.AuthorityDetails);
            }
        }

        /// <summary>
        /// 消息时间
        /// </summary>
        [JsonProperty(PropertyName = "sSendTime")]
        public string MsgTime
        {
            get { return msgTime; }
            set
            {
                // sSendTime is the same key ChatMsg.SendTime reads, but here it lands in MsgTime
                // and stays unparsed text.
                this.msgTime = value;
                this.RaisePropertyChanged(() => this.MsgTime);
            }
        }
    }
}
