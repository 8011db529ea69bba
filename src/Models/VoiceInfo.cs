/*
 * Describes one participant entry with user id, name, avatar URL and a flag, each read from JSON,
 * each setter calling RaisePropertyChanged after it stores the value.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class VoiceInfo : ViewModelBase
    {
        private string userId;
        private string userName;
        private string imgUrl;
        private string flag;

        #region 属性
        [JsonProperty(PropertyName = "sUserID")]
        public string UserId
        {
            get { return userId; }
            set
            {
                this.userId = value;
                this.RaisePropertyChanged(() => this.UserId);
            }
        }

        [JsonProperty(PropertyName = "sName")]
        public string UserName
        {
            get { return userName; }
            set
            {
                this.userName = value;
                this.RaisePropertyChanged(() => this.UserName);
            }
        }

        /// <summary>
        /// 个人头像url
        /// </summary>
        [JsonProperty(PropertyName = "sPhotoNet")]
        public string AvatarUrl
        {
            get { return imgUrl; }
            set
            {
                // AvatarUrl is backed by the field imgUrl and read from sPhotoNet, a different key
                // from the sPhotoAdd used by AccessInfo.ImgUrl.
                this.imgUrl = value;
                this.RaisePropertyChanged(() => this.AvatarUrl);
            }
        }

        [JsonProperty(PropertyName = "sTelFlag")]
        public string Flag
        {
            get { return flag; }
            set
            {
                // The value from sTelFlag is stored as text; no set of allowed values is checked
                // here.
                this.flag = value;
                this.RaisePropertyChanged(() => this.Flag);
            }
        } 
        #endregion
    }
}
