/*
 * Represents one contact read from JSON and bound through ViewModelBase change notifications. Two
 * setters update other properties: UserID copies its value into MemberID, and a non-empty Name
 * recomputes GroupTag through Utility.GetFirstLetter. GroupTag, IsUnread and the two checked flags
 * have no JsonProperty and are set by the application, while TcpFileIp and TcpPort are plain
 * properties that raise no notifications.
 */
using MVVM;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using HomeWorking.Universals;

namespace HomeWorking.Models
{
    public class ContactInfo : ViewModelBase
    {
        private string memberID;
        private string name;
        private string avatarUrl;
        private string isOnline;
        private string departmentID;
        private string groupTag;
        private string isWorkChatChecked;
        private string isContactsChecked;
        private string userID;
        private string isUnread;
        private string platForm;
        private string isDeparture;

        private string tcpFileIp;

        private int tcpPort;

        #region 属性

        [JsonProperty(PropertyName = "sMemberId")]
        public string MemberID
        {
            get { return memberID; }
            set
            {
                this.memberID = value;

                this.RaisePropertyChanged(() => this.MemberID);

            }
        }

        [JsonProperty(PropertyName = "sUserID")]
        public string UserID
        {
            get { return userID; }
            set
            {
                this.userID = value;
                // Setting UserID also overwrites MemberID through its setter, so MemberID's
                // notification fires before UserID's; when a payload carries both sMemberId and
                // sUserID, whichever the deserializer applies last decides MemberID.
                this.MemberID = value;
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
                // GroupTag is recomputed only for a non-empty name; assigning null or an empty
                // string leaves the previous GroupTag in place, and the GroupTag notification is
                // raised before the Name notification.
                if (!string.IsNullOrEmpty(name))
                {
                    this.GroupTag = Utility.GetFirstLetter(name);
                }
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        [JsonProperty(PropertyName = "sDeptId")]
        public string DepartmentID
        {
            get { return departmentID; }
            set
            {
                this.departmentID = value;
                this.RaisePropertyChanged(() => this.DepartmentID);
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
        /// 是否在线
        /// </summary>
        [JsonProperty(PropertyName = "bIsOnLine")]
        public string IsOnline
        {
            get { return isOnline; }
            set
            {
                // The value from bIsOnLine is stored as a string, so online state is compared as
                // text rather than as a bool.
                this.isOnline = value;
                this.RaisePropertyChanged(() => this.IsOnline);
            }
        }

        public string GroupTag
        {
            get { return groupTag; }
            set
            {
                // Normally set by the Name setter, though it can also be assigned directly; it is
                // serialized under the key GroupTag.
                this.groupTag = value;
                this.RaisePropertyChanged(() => this.GroupTag);
            }
        }
        /// <summary>
        /// 是否有未读信息
        /// </summary>
        public string IsUnread
        {
            get { return isUnread; }
            set
            {
                // No JsonProperty, so this flag is serialized under the key IsUnread and otherwise
                // set by the application.
                this.isUnread = value;
                this.RaisePropertyChanged(() => this.IsUnread);
            }
        }

        [JsonProperty(PropertyName = "sPlatform")]
        public string PlatForm
        {
            get { return platForm; }
            set
            {
                this.platForm = value;
                this.RaisePropertyChanged(() => this.PlatForm);
            }
        }

        /// <summary>
        /// 工作圈选中状态
        /// </summary>
        public string IsWorkChatChecked
        {
            get { return isWorkChatChecked; }
            set
            {
                // IsWorkChatChecked and IsContactsChecked are separate string flags, so one
                // contact can be checked in one selection and not in the other.
                this.isWorkChatChecked = value;
                this.RaisePropertyChanged(() => this.IsWorkChatChecked);
            }
        }

        /// <summary>
        /// 通讯录选中状态
        /// </summary>
        public string IsContactsChecked
        {
            get { return isContactsChecked; }
            set
            {
                this.isContactsChecked = value;
                this.RaisePropertyChanged(() => this.IsContactsChecked);
            }
        }

        /// <summary>
        /// 是否离开
        /// </summary>
        [JsonProperty(PropertyName = "bIsDeparture")]
        public string IsDeparture
        {
            get { return isDeparture; }
            set
            {
                this.isDeparture = value;
                this.RaisePropertyChanged(() => this.IsDeparture);
            }
        }

        /// <summary>
        /// 文件传输专用
        /// </summary>
        public string TcpFileIp
        {
            get { return tcpFileIp; }
            // TcpFileIp and TcpPort skip RaisePropertyChanged, so a binding to them won't refresh
            // on change; TcpPort is 0 until assigned.
            set { tcpFileIp = value; }
        }
        /// <summary>
        /// 文件传输专用
        /// </summary>
        public int TcpPort
        {
            get { return tcpPort; }
            set { tcpPort = value; }
        }
        #endregion

    }
}
