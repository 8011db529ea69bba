/*
 * Describes one department, with id, name and member count read from JSON and an IsChecked flag
 * set by the application; every setter stores its value and calls RaisePropertyChanged for that
 * property.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class DepartmentInfo : ViewModelBase
    {
        private string id;
        private string name;
        private string memberCount;
        private string isChecked;

        #region 属性

        [JsonProperty(PropertyName = "sDeptId")]
        public string ID
        {
            get { return id; }
            set
            {
                this.id = value;
                this.RaisePropertyChanged(() => this.ID);
            }
        }

        [JsonProperty(PropertyName = "sDeptName")]
        public string Name
        {
            get { return name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        [JsonProperty(PropertyName = "nUserNum")]
        public string MemberCount
        {
            get { return memberCount; }
            set
            {
                // The count from nUserNum is held as a string, so any arithmetic on it has to
                // parse it first.
                this.memberCount = value;
                this.RaisePropertyChanged(() => this.MemberCount);
            }
        }

        public string IsChecked
        {
            get { return isChecked; }
            set
            {
                // No JsonProperty, so this is serialized under the key IsChecked.
                this.isChecked = value;
                this.RaisePropertyChanged(() => this.IsChecked);
            }
        }
        #endregion
    }
}
