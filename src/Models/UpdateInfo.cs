/*
 * Carries update data read from JSON: two bool flags, a file URI string and an MD5 string, with
 * plain properties that raise no change notifications, unlike the ViewModelBase models.
 */
using MVVM;
using Newtonsoft.Json;

namespace HomeWorking.Models
{
    public class UpdateInfo
    {
        private bool isUpDate;
        private bool isCoerceUpDate;
        private string fileUri;
        private string fileMD5;

        #region 属性

        /// <summary>
        /// Bool fields default to false, so a payload missing bIsUpDate or bIsCoerceUpDate reads as
        /// false for that flag.
        /// </summary>
        [JsonProperty(PropertyName = "bIsUpDate")]
        public bool IsUpDate
        {
            get { return isUpDate; }
            set { isUpDate = value; }
        }

        [JsonProperty(PropertyName = "bIsCoerceUpDate")]
        public bool IsCoerceUpDate
        {
            get { return isCoerceUpDate; }
            set { isCoerceUpDate = value; }
        }

        [JsonProperty(PropertyName = "sUpDateHttp")]
        public string FileUri
        {
            get { return fileUri; }
            set { fileUri = value; }
        }
        [JsonProperty(PropertyName = "sFileMD5")]
        public string FileMD5
        {
            get { return fileMD5; }
            set { fileMD5 = value; }
        }
        #endregion
    }
}
