/*
 * Holds one record of a person entering or leaving an office, filled by Newtonsoft.Json from keys
 * such as sMeetingId and sPlayerName and exposed to bindings through ViewModelBase. Each setter
 * stores the value and then calls RaisePropertyChanged with a lambda naming that property, so a
 * bound view refreshes after deserialization or code assigns it. Setters do not compare old and
 * new values, so assigning an equal value still raises the notification.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class AccessInfo : ViewModelBase
    {
        private string officeID;
        private string officeName;
        private string flag;
        private string imgUrl;
        private string activeFlag;
        private string userId;
        private string userName;

        #region 属性
        /// <summary>
        /// The key sMeetingId is also the key read by AreaInfo.AreaId and
        /// ContactDetailInfo.LocationID.
        /// </summary>
        [JsonProperty(PropertyName = "sMeetingId")]
        public string OfficeID
        {
            get { return officeID; }
            set
            {
                this.officeID = value;
                this.RaisePropertyChanged(() => this.OfficeID);
            }
        }

        [JsonProperty(PropertyName = "sMeetingName")]
        public string OfficeName
        {
            get { return officeName; }
            set
            {
                this.officeName = value;
                this.RaisePropertyChanged(() => this.OfficeName);
            }
        }

        [JsonProperty(PropertyName = "sPlayerName")]
        public string UserName
        {
            get { return userName; }
            set
            {
                this.userName = value;
                this.RaisePropertyChanged(() => this.UserName);
            }
        }
        [JsonProperty(PropertyName = "sUserID")]
        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                this.RaisePropertyChanged(() => UserId);
            }
        }

        /// <summary>
        /// 进入办公室信息 1:进入 -1:退出
        /// </summary>
        [JsonProperty(PropertyName = "sFlag")]
        public string Flag
        {
            get { return flag; }
            set
            {
                // Held as text, so the 1 and -1 values in the summary are compared as the strings
                // "1" and "-1"; any other string is stored unchanged.
                this.flag = value;
                this.RaisePropertyChanged(() => this.Flag);
            }
        }

        /// <summary>
        /// 个人头像url
        /// </summary>
        [JsonProperty(PropertyName = "sPhotoAdd")]
        public string ImgUrl
        {
            get { return imgUrl; }
            set
            {
                this.imgUrl = value;
                this.RaisePropertyChanged(() => this.ImgUrl);
            }
        }

        /// <summary>
        /// 会议室是否开始  0会前 1会中 2会后
        /// </summary>
        [JsonProperty(PropertyName = "sMeetingFlag")]
        public string ActiveFlag
        {
            get { return activeFlag; }
            set
            {
                // Like Flag, the 0/1/2 stages arrive as strings and nothing here limits the value
                // to them.
                this.activeFlag = value;
                this.RaisePropertyChanged(() => this.ActiveFlag);
            }
        }
        #endregion
    }
}
