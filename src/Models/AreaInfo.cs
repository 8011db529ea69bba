/*
 * Describes one office for display: manager account, image URL, name, id and a free/busy state
 * read from JSON, plus IsHere, which has no JsonProperty. Each setter stores the value and calls
 * RaisePropertyChanged for that property, so bound views update on every assignment, including one
 * that repeats the current value.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class AreaInfo : ViewModelBase
    {
        private string managerId;
        private string imgUrl;
        private string crc;
        private string areaName;
        private string areaId;
        private string isFree;
        private string isHere;
        private double imgWide;
        private double imgHigh;

        #region 属性

        /// <summary>
        /// 办公室管理员账号
        /// </summary>
        [JsonProperty(PropertyName = "sManagerId")]
        public string ManagerId
        {
            get { return managerId; }
            set
            {
                this.managerId = value;
                this.RaisePropertyChanged(() => this.ManagerId);
            }
        }

        /// <summary>
        /// 图片url
        /// </summary>
        [JsonProperty(PropertyName = "sTypeUrl")]
        public string ImgUrl
        {
            // The image URL comes from sTypeUrl and is kept as given; no check is made that it is
            // a valid URI.
            get { return imgUrl; }
            set
            {
                this.imgUrl = value;
                this.RaisePropertyChanged(() => this.ImgUrl);
            }
        }

        /// <summary>
        /// 办公室名称
        /// </summary>
        [JsonProperty(PropertyName = "sMeetName")]
        public string AreaName
        {
            get { return areaName; }
            set
            {
                this.areaName = value;
                this.RaisePropertyChanged(() => this.AreaName);
            }
        }

        /// <summary>
        /// 办公室ID
        /// </summary>
        [JsonProperty(PropertyName = "sMeetingId")]
        public string AreaId
        {
            get { return areaId; }
            set
            {
                this.areaId = value;
                this.RaisePropertyChanged(() => this.AreaId);
            }
        }

        /// <summary>
        /// 办公室会议室状态
        /// </summary>
        [JsonProperty(PropertyName = "nIsFree")]
        public string IsFree
        {
            // The state from nIsFree is held as a string, so callers compare it as text rather
            // than as a number.
            get { return isFree; }
            set
            {
                this.isFree = value;
                this.RaisePropertyChanged(() => this.IsFree);
            }
        }

        /// <summary>
        /// With no JsonProperty, Newtonsoft.Json reads and writes this under the key IsHere, so its
        /// value comes only from such a key or from direct assignment.
        /// </summary>
        public string IsHere
        {
            get { return isHere; }
            set
            {
                this.isHere = value;
                this.RaisePropertyChanged(() => this.IsHere);
            }
        }
        #endregion
    }
}
