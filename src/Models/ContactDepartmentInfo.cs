/*
 * Pairs a department id with the string list from tMemberList; it does not derive from
 * ViewModelBase, so bindings see no change notifications.
 */
using System.Collections.Generic;
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class ContactDepartmentInfo
    {
        private List<string> memberList;
        private string deptId;

        #region 属性
        [JsonProperty(PropertyName = "tMemberList")]
        public List<string> MemberList
        {
            get { return memberList; }
            set
            {
                // The list is stored as given, so a missing tMemberList leaves it null.
                this.memberList = value;
            }
        }

        [JsonProperty(PropertyName = "sDeptId")]
        public string DeptId
        {
            get { return deptId; }
            set
            {
                this.deptId = value;
            }
        } 
        #endregion
    }
}
