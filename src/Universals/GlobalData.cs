/*
 * Holds process-wide data shared by the windows: the contact, department and area lists, the
 * signed-in user's id and location, and the file chunk size. UpdataContact merges a whole contact,
 * matched by UserID. UpdataContactOnlineState changes only the online fields, matched by MemberID.
 * GetAvatar looks up the signed-in user in AllContact.
 */
using System.Collections.Generic;
using System.Linq;
using HomeWorking.Models;

namespace HomeWorking.Universals
{
    /// <summary>
    /// What the engine's events tell the program: contacts (4014), departments (4013), office
    /// areas (4007) and meeting rooms (4008), the signed-in user (4009) and where that user is
    /// (4010).
    /// </summary>
    public static class GlobalData
    {
        public static List<ContactInfo> AllContact { get; set; } = new List<ContactInfo>();

        public static List<DepartmentInfo> Departments { get; set; } = new List<DepartmentInfo>();

        public static List<AreaInfo> AreaInfos { get; set; } = new List<AreaInfo>();

        public static List<AreaInfo> MeetingAreaInfos { get; set; } = new List<AreaInfo>();

        public static string UserID { get; set; }

        public static string CurrentLocation { get; set; }

        /// <summary>
        /// Files larger than this are sent in chunks of this many bytes.
        /// </summary>
        public static int TcpFileSplitSize { get; set; } = 1024 * 1024;

        /// <summary>
        /// 当前用户头像
        /// </summary>
        public static string GetAvatar()
        {
            // Returns null when the list is null, when the user is not in it, or when UserID is
            // not set yet.
            return AllContact?.FirstOrDefault(c => c.UserID == UserID)?.AvatarUrl;
        }

        public static void UpdataContact(ContactInfo ci)
        {
            if (AllContact == null)
            {
                return;
            }
            // Updating the fields in place keeps the same object, so anything already holding it
            // sees the new values. An unknown UserID is added instead.
            ContactInfo contact = AllContact.FirstOrDefault(c => c.UserID == ci.UserID);
            if (contact != null)
            {
                contact.Name = ci.Name;
                contact.IsOnline = ci.IsOnline;
                contact.DepartmentID = ci.DepartmentID;
                contact.PlatForm = ci.PlatForm;
                contact.IsDeparture = ci.IsDeparture;
                contact.AvatarUrl = ci.AvatarUrl;
            }
            else
            {
                AllContact.Add(ci);
            }
        }

        public static void UpdataContactOnlineState(ContactInfo ci)
        {
            // Matches on MemberID, unlike UpdataContact. A contact not in the list is ignored
            // rather than added.
            ContactInfo contact = AllContact?.FirstOrDefault(c => c.MemberID == ci.MemberID);
            if (contact != null)
            {
                contact.IsOnline = ci.IsOnline;
                contact.PlatForm = ci.PlatForm;
                contact.IsDeparture = ci.IsDeparture;
            }
        }
    }
}
