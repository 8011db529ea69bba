/*
 * Holds the detail view of one contact: identity, gender, department, title, avatar URL, an
 * enter/exit flag and the office the person is in, each mapped from a JSON key. Every setter
 * stores the value and then calls RaisePropertyChanged with a lambda naming the property, even
 * when the value is unchanged.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class ContactDetailInfo : ViewModelBase
    {
        private string userID;
        private string name;
        private string gender;
        private string avatarUrl;
        private string flag;
        private string departmentName;
        private string memberTitle;
        private string location;
        private string locationID;

        #region 属性
        [JsonProperty(PropertyName = "sUserId")]
        public string UserID
        {
            get { return userID; }
            set
            {
                // The key here is sUserId, with a lowercase d, while ChatMsg, AccessInfo and
                // ContactInfo use sUserID for their user id.
                this.userID = value;
                this.RaisePropertyChanged(() => this.UserID);
            }
        }

        [JsonProperty(PropertyName = "sName")]
        public string Name
        {
            get { return name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        [JsonProperty(PropertyName = "nSex")]
        public string Gender
        {
            get { return gender; }
            set
            {
                // The code from nSex stays in the text form it arrived in; no mapping to a label
                // is done here.
                this.gender = value;
                this.RaisePropertyChanged(() => this.Gender);
            }
        }

        [JsonProperty(PropertyName = "sDeptName")]
        public string DepartmentName
        {
            get { return departmentName; }
            set
            {
                this.departmentName = value;
                this.RaisePropertyChanged(() => this.DepartmentName);
            }
        }

        /// <summary>
        /// 头像url
        /// </summary>
        [JsonProperty(PropertyName = "sPicAdd")]
        public string AvatarUrl
        {
            get { return avatarUrl; }
            set
            {
                this.avatarUrl = value;
                this.RaisePropertyChanged(() => this.AvatarUrl);
            }
        }

        /// <summary>
        /// 标志 1：进入 -1：退出
        /// </summary>
        [JsonProperty(PropertyName = "nFlag")]
        public string Flag
        {
            get { return flag; }
            set
            {
                // Read from nFlag, whereas AccessInfo.Flag reads sFlag, so the two types take
                // their 1/-1 flag from differently named keys.
                this.flag = value;
                this.RaisePropertyChanged(() => this.Flag);
            }
        }

        /// <summary>
        /// 人员职称
        /// </summary>
        [JsonProperty(PropertyName = "sJob")]
        public string MemberTitle
        {
            get { return memberTitle; }
            set
            {
                this.memberTitle = value;
                this.RaisePropertyChanged(() => this.MemberTitle);
            }
        }

        /// <summary>
        /// 办公室名称
        /// </summary>
        [JsonProperty(PropertyName = "sMeetName")]
        public string Location
        {
            get { return location; }
            set
            {
                // Location and LocationID come from sMeetName and sMeetingId, the same keys
                // AreaInfo maps to AreaName and AreaId.
                this.location = value;
                this.RaisePropertyChanged(() => this.Location);
            }
        }

        [JsonProperty(PropertyName = "sMeetingId")]
        public string LocationID
        {
            get { return locationID; }
            set
            {
                this.locationID = value;
                this.RaisePropertyChanged(() => this.LocationID);
            }
        } 
        #endregion
    }
}
