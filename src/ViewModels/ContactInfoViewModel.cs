/*
 * Keeps several bound collections in step with the shared contact and department lists in
 * GlobalData: a sorted contact list, the department list, the members of one selected department,
 * a recent-chat list and one detail record. Most edits change GlobalData first, then patch the
 * matching item in the bound collections, and several end by rebuilding GroupMembers for
 * selectedDepartMentId. Chat-list changes are also written to storage through ChatContacts, and
 * message deletion goes through MicroMsg; each is created and disposed within the call. Department
 * and detail changes send message 1006 with the detail user's ID to OfficeSceneManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.Universals.DBQuery;
using MVVM;

namespace HomeWorking.ViewModels
{
    public class ContactInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Department whose members GetGroupMembers shows; the empty default selects contacts whose
        /// DepartmentID is empty, which the department methods treat as ungrouped.
        /// </summary>
        public string selectedDepartMentId = "";
        #region Single
        private static object _lock = new object();
        private static ContactInfoViewModel instance;
        /// <summary>
        /// Created on first read. The outer null check skips the lock once an instance exists, and
        /// the inner check stops two threads that both saw null from each creating one.
        /// </summary>
        internal static ContactInfoViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new ContactInfoViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        private ObservableCollection<ContactInfo> contactInfos;
        /// <summary>
        /// Only ChatMembers is created here, so methods that Insert, Add or Clear on it need no
        /// null check; ContactInfos, DepartmentInfos and GroupMembers stay null until their load
        /// methods run.
        /// </summary>
        public ContactInfoViewModel()
        {
            if (ChatMembers == null)
            {
                ChatMembers = new ObservableCollection<ContactInfo>();
            }
        }

        public ObservableCollection<ContactInfo> ContactInfos
        {
            get { return this.contactInfos; }
            set
            {
                this.contactInfos = value;
                RaisePropertyChanged(() => ContactInfos);
            }
        }
        public void GetContacts()
        {
            if (GlobalData.AllContact != null)
            {
                if (GlobalData.AllContact.FirstOrDefault(p => p.GroupTag == "#") != null)
                {
                    // Chained OrderBy calls are stable sorts where each later key becomes the
                    // primary one, so the result is ordered by GroupTag == "#" (false first), then
                    // GroupTag, then Name; for tags "B", "#", "A" the order is the A contacts, the
                    // B contacts, then the # contacts last.
                    ContactInfos = new ObservableCollection<ContactInfo>(GlobalData.AllContact.OrderBy(cd => cd.Name)
                                                                                                .OrderBy(cd => cd.GroupTag)
                                                                                                .OrderBy(cd => cd.GroupTag == "#"));
                }
                else
                {
                    // With no "#" tag present the extra sort would change nothing, so only
                    // GroupTag then Name is applied.
                    ContactInfos = new ObservableCollection<ContactInfo>(GlobalData.AllContact.OrderBy(cd => cd.Name)
                                                                                                .OrderBy(cd => cd.GroupTag));
                }
            }
        }
        /// <summary>
        /// Removes the contact from GlobalData first, so the GroupMembers rebuild below no longer
        /// finds it.
        /// </summary>
        public void DeleteContactInfo(string uid)
        {
            if (GlobalData.AllContact != null)
            {
                ContactInfo allContactInfo = GlobalData.AllContact.FirstOrDefault(c => c.UserID == uid);
                if (allContactInfo != null)
                {
                    GlobalData.AllContact.Remove(allContactInfo);
                }
            }

            if (ContactInfos != null)
            {
                ContactInfo ci = ContactInfos.FirstOrDefault(c => c.UserID == uid);
                if (ci != null)
                {
                    DepartmentInfo department = DepartmentInfos.FirstOrDefault(c => c.ID == ci.DepartmentID);
                    if (department != null && department.MemberCount != null)
                    {
                        // MemberCount is kept as text, so it is parsed, decremented and written
                        // back; "5" becomes "4".
                        department.MemberCount = (Convert.ToInt32(department.MemberCount) - 1).ToString();
                    }
                    // Refreshes the member panel only when the deleted contact's department is the
                    // one being shown.
                    if (department != null && department.ID == selectedDepartMentId)
                    {
                        GetGroupMembers(selectedDepartMentId);
                    }
                    // The contact is also dropped from the chat list before it leaves
                    // ContactInfos.
                    ContactInfo chatInfo = ChatMembers.FirstOrDefault(c => c.UserID == uid);
                    if(chatInfo != null)
                    {
                        ChatMembers.Remove(chatInfo);
                    }
                    ContactInfos.Remove(ci);
                }
            }
        }
        /// <summary>
        /// Matches by UserID and copies six fields onto the existing item rather than replacing it,
        /// so the item keeps its position in each list.
        /// </summary>
        public void UpdateContact(ContactInfo ci)
        {
            if (ContactInfos != null)
            {
                ContactInfo curContactInfo = ContactInfos.FirstOrDefault(c => c.UserID == ci.UserID);
                if (curContactInfo != null)
                {
                    curContactInfo.Name = ci.Name;
                    curContactInfo.IsOnline = ci.IsOnline;
                    curContactInfo.DepartmentID = ci.DepartmentID;
                    curContactInfo.PlatForm = ci.PlatForm;
                    curContactInfo.IsDeparture = ci.IsDeparture;
                    curContactInfo.AvatarUrl = ci.AvatarUrl;

                }
                else
                {
                    // An unknown user is appended at the end of ContactInfos without re-sorting,
                    // and is not added to GlobalData.AllContact.
                    ContactInfos.Add(ci);
                }
            }

            if (ChatMembers != null)
            {
                ContactInfo curChatMember = ChatMembers.FirstOrDefault(c => c.UserID == ci.UserID);
                if (curChatMember != null)
                {
                    curChatMember.Name = ci.Name;
                    curChatMember.IsOnline = ci.IsOnline;;
                    curChatMember.DepartmentID = ci.DepartmentID;
                    curChatMember.PlatForm = ci.PlatForm;
                    curChatMember.IsDeparture = ci.IsDeparture;
                    curChatMember.AvatarUrl = ci.AvatarUrl;
                }
            }

            // When the detail panel shows this user, the scene manager is sent message 1006 with
            // that user's ID.
            if (DetailInfo != null)
            {
                if (DetailInfo.UserID == ci.UserID)
                {
                    SceneManager.OfficeSceneManager.Instance.SentMessage(1006, detailInfo.UserID);
                }
            }
        }

        /// <summary>
        /// Matches by MemberID rather than UserID and copies only the online state, platform and
        /// departure flag; the break means only the first match in each list is changed.
        /// </summary>
        public void UpdateContactOnlineState(ContactInfo ci)
        {
            if (ContactInfos != null)
            {
                // The Count check skips the loop when no item matches.
                if (ContactInfos.Count(c => c.MemberID == ci.MemberID) > 0)
                {
                    for (int i = 0; i < ContactInfos.Count; i++)
                    {
                        if (ContactInfos[i].MemberID == ci.MemberID)
                        {
                            ContactInfos[i].IsOnline = ci.IsOnline;
                            ContactInfos[i].PlatForm = ci.PlatForm;
                            ContactInfos[i].IsDeparture = ci.IsDeparture;
                            break;
                        }
                    }
                }
            }

            if (ChatMembers != null)
            {
                if (ChatMembers.Count(c => c.MemberID == ci.MemberID) > 0)
                {
                    for (int i = 0; i < ChatMembers.Count; i++)
                    {
                        if (ChatMembers[i].MemberID == ci.MemberID)
                        {
                            ChatMembers[i].IsOnline = ci.IsOnline;
                            ChatMembers[i].PlatForm = ci.PlatForm;
                            ChatMembers[i].IsDeparture = ci.IsDeparture;
                            break;
                        }
                    }
                }
            }
        }
        private ObservableCollection<DepartmentInfo> departmentInfos;
        public ObservableCollection<DepartmentInfo> DepartmentInfos
        {
            get { return this.departmentInfos; }
            set
            {
                this.departmentInfos = value;
                RaisePropertyChanged(() => DepartmentInfos);
            }
        }
        public void GetDepartmentInfos()
        {
            if (GlobalData.Departments != null)
            {
                // Takes a copy of GlobalData.Departments; AddDepartment and DeleteDepartment then
                // change both lists so they stay alike.
                DepartmentInfos = new ObservableCollection<DepartmentInfo>(GlobalData.Departments);
            }
        }
        public void AddDepartment(DepartmentInfo departmentInfo)
        {
            if (GlobalData.Departments != null)
            {
                GlobalData.Departments.Add(departmentInfo);
            }

            if (DepartmentInfos != null)
            {
                DepartmentInfos.Add(departmentInfo);
            }
        }
        public void UpdateDepartment(DepartmentInfo departmentInfo)
        {
            if (GlobalData.Departments != null)
            {
                // Only the name changes; ID and member count are left as they are.
                DepartmentInfo updateInfo = GlobalData.Departments.FirstOrDefault(p => p.ID == departmentInfo.ID);
                if (updateInfo != null)
                {
                    updateInfo.Name = departmentInfo.Name;
                }
            }
            // DetailInfo carries a department name, not an ID, so the contact behind it is looked
            // up in ContactInfos to learn its DepartmentID before the name is patched.
            ContactInfo contactInfo = DetailInfo == null ? null : ContactInfos.FirstOrDefault(p => p.UserID == DetailInfo.UserID);
            if (contactInfo != null)
            {
                if (DetailInfo != null && contactInfo.DepartmentID == departmentInfo.ID)
                {
                    DetailInfo.DepartmentName = departmentInfo.Name;
                }
            }
        }

        /// <summary>
        /// 更新部门成员
        /// </summary>
        public void UpdateContactDepartmentInfo(ContactDepartmentInfo contactDepartmentInfo)
        {
            // Every current member of the department is first made ungrouped, and the listed
            // members are then reassigned below, so anyone missing from the new list ends up
            // ungrouped. For a department holding a and b with new list {b, c}, a becomes
            // ungrouped, b and c belong to it, and the count becomes "2".
            List<ContactInfo> allContact = GlobalData.AllContact.FindAll(c => c.DepartmentID == contactDepartmentInfo.DeptId);
            foreach (ContactInfo allItem in allContact)
            {
                allItem.DepartmentID = "";//置空，如果联系人列表不为空并且存在该部门ID则不为置空状态
            }

            // Listed user IDs are looked up in ContactInfos only; a listed member not found there
            // stays ungrouped.
            if (ContactInfos != null && contactDepartmentInfo.MemberList != null)
            {
                foreach (string userId in contactDepartmentInfo.MemberList)
                {
                    ContactInfo curitem = ContactInfos.FirstOrDefault(p => p.UserID == userId);
                    if (curitem != null)
                    {
                        curitem.DepartmentID = contactDepartmentInfo.DeptId;
                    }
                }
            }

            if (DepartmentInfos != null)
            {
                DepartmentInfo curDepartInfo = DepartmentInfos.FirstOrDefault(p => p.ID == contactDepartmentInfo.DeptId);
                if (curDepartInfo != null)
                {
                    if (contactDepartmentInfo.MemberList != null)
                    {
                        // The count comes from the list length; a null list counts as "0".
                        curDepartInfo.MemberCount = contactDepartmentInfo.MemberList.Count.ToString();
                    }
                    else
                    {
                        curDepartInfo.MemberCount = "0";
                    }
                }
            }
            //计算出在未分组的人已被删除或加入其他分组时的个数
            DepartmentInfo nogroupDepart = DepartmentInfos?.FirstOrDefault(p => p.ID == "");
            if (nogroupDepart != null)
            {
                List<ContactInfo> nogroupmember = GlobalData.AllContact.FindAll(p => p.DepartmentID == "");
                if (nogroupmember != null)
                {
                    nogroupDepart.MemberCount = nogroupmember.Count.ToString();
                }
            }
            // Rebuilt after the IDs change so the visible member list matches the new assignment.
            GetGroupMembers(selectedDepartMentId);

            if (detailInfo != null)
            {
                SceneManager.OfficeSceneManager.Instance.SentMessage(1006, detailInfo.UserID);
            }
        }
        public void AddContactInfo(ContactInfo contactInfo)
        {
            if (GlobalData.AllContact != null)
            {
                GlobalData.AllContact.Add(contactInfo);
                // Re-sorts the whole list, replacing ContactInfos with a new collection that
                // includes the new contact.
                GetContacts();
            }

            if (DepartmentInfos != null)
            {
                DepartmentInfo department = DepartmentInfos.FirstOrDefault(p => p.ID == contactInfo.DepartmentID);
                if (department != null)
                {
                    // A department with no count yet starts at "1"; otherwise "3" becomes "4".
                    if (department.MemberCount != null)
                    {
                        department.MemberCount = (Convert.ToInt32(department.MemberCount) + 1).ToString();
                    }
                    else
                    {
                        department.MemberCount = "1";
                    }
                }
            }

            GetGroupMembers(selectedDepartMentId);
        }

        public void DeleteChartRecord(string userId)
        {
            // First throws if the user is not in the chat list.
            ContactInfo curinfo = ChatMembers.First(p => p.UserID == userId);
            ChatMembers.Remove(curinfo);
            //删除数据库数据 
            MicroMsg microMsg = new MicroMsg(userId);
            // Deletes the user's stored messages and then the stored chat-list entry; the contact
            // itself stays in GlobalData.AllContact.
            microMsg.DeleteContactMessage(userId);
            microMsg.Dispose();

            ChatContacts chatContacts = new ChatContacts();
            chatContacts.DeleteContactInfo(userId);
            chatContacts.Dispose();
        }
        public void DeleteDepartment(string did)
        {
            // Members are made ungrouped before the department is removed, so the recount below
            // includes them; with 3 ungrouped and a deleted department of 2, the ungrouped count
            // becomes "5".
            List<ContactInfo> curContactInfos = GlobalData.AllContact.FindAll(c => c.DepartmentID == did);
            foreach (ContactInfo allItem in curContactInfos)
            {
                allItem.DepartmentID = "";//置空，如果联系人列表不为空并且存在该部门ID则不为置空状态
            }
            if (GlobalData.Departments != null)
            {
                DepartmentInfo departInfo = GlobalData.Departments.FirstOrDefault(d => d.ID == did);
                if (departInfo != null)
                {
                    GlobalData.Departments.Remove(departInfo);
                }
            }

            if (DepartmentInfos != null)
            {
                DepartmentInfo departInfo = DepartmentInfos.FirstOrDefault(d => d.ID == did);
                if (departInfo != null)
                {
                    DepartmentInfos.Remove(departInfo);
                }
            }
            //计算出在未分组的人已被删除或加入其他分组时的个数
            DepartmentInfo nogroupDepart = DepartmentInfos?.FirstOrDefault(p => p.ID == "");
            if (nogroupDepart != null)
            {
                List<ContactInfo> nogroupmember = GlobalData.AllContact.FindAll(p => p.DepartmentID == "");
                if (nogroupmember != null)
                {
                    nogroupDepart.MemberCount = nogroupmember.Count.ToString();
                }
            }
            GetGroupMembers(selectedDepartMentId);


            if (detailInfo != null)
            {
                SceneManager.OfficeSceneManager.Instance.SentMessage(1006, detailInfo.UserID);
            }
        }
        private ObservableCollection<ContactInfo> groupMembers;
        public ObservableCollection<ContactInfo> GroupMembers
        {
            get { return this.groupMembers; }
            set
            {
                this.groupMembers = value;
                RaisePropertyChanged(() => GroupMembers);
            }
        }
        /// <summary>
        /// Builds a new collection on each call, replacing GroupMembers, by exact DepartmentID
        /// match; an empty id yields the ungrouped contacts.
        /// </summary>
        public void GetGroupMembers(string id)
        {
            if (GlobalData.AllContact != null)
            {
                List<ContactInfo> result = GlobalData.AllContact.FindAll(c => c.DepartmentID == id);
                GroupMembers = new ObservableCollection<ContactInfo>(result);
            }
        }
        private ContactDetailInfo detailInfo;
        public ContactDetailInfo DetailInfo
        {
            get { return this.detailInfo; }
            set 
            { 
                this.detailInfo = value;
                RaisePropertyChanged(() => DetailInfo);
            }
        }

        private ObservableCollection<ContactInfo> chatMembers;
        public ObservableCollection<ContactInfo> ChatMembers
        {
            get { return this.chatMembers; }
            set
            {
                this.chatMembers = value;
                RaisePropertyChanged(() => ChatMembers);
            }
        }
        /// <summary>
        /// Looks the contact up by MemberID, puts it at the top of the chat list and stores it.
        /// </summary>
        public void AddChatMember(string id)
        {
            if (GlobalData.AllContact != null && GlobalData.AllContact.Count > 0)
            {
                ContactInfo curitem = GlobalData.AllContact.FirstOrDefault(c => c.MemberID == id);
                if (curitem != null)
                {
                    ChatMembers.Insert(0, curitem);
                    ChatContacts chatContacts = new ChatContacts();
                    chatContacts.InsertContactInfo(curitem);
                    chatContacts.Dispose();
                }
            }
        }
        /// <summary>
        /// An empty search returns ChatMembers itself rather than a copy; otherwise a new filtered
        /// collection is returned. Name matching is a case-sensitive substring test, while the tag
        /// test uppercases the text, so "a" matches GroupTag "A".
        /// </summary>
        public ObservableCollection<ContactInfo> SearchContacts(string txt)
        {
            ObservableCollection<ContactInfo> temp = null;
            if (ChatMembers != null && ChatMembers.Count > 0)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return ChatMembers;
                }
                else
                {
                    temp = new ObservableCollection<ContactInfo>(ChatMembers.Where(cd => cd.Name.Contains(txt) || cd.GroupTag == txt.ToUpper()));
                }
            }
            // Null is returned when the chat list is empty.
            return temp;
        }
        public void ItemMoveToTop(string uid)
        {
            if (ChatMembers != null && ChatMembers.Count > 0)
            {
                ContactInfo item = ChatMembers.FirstOrDefault(c => c.MemberID == uid);
                if (item != null)
                {
                    int index = ChatMembers.IndexOf(item);
                    // An index of 0 means the item is already first, so neither the move nor the
                    // stored update time runs.
                    if (index > 0)
                    {
                        ChatMembers.Move(index, 0);
                        ChatContacts cc = new ChatContacts();
                        cc.UpdateUpdateTime(uid);
                        cc.Dispose();
                    }
                }
            }
        }
        public void SetContactMsgUnreadState(string uid, string state)
        {
            if (ChatMembers != null)
            {
                ChatContacts chatcc = new ChatContacts();

                // A user missing from the chat list is taken from GlobalData.AllContact, appended
                // at the end and stored before its flag is set.
                if (ChatMembers.FirstOrDefault(c => c.UserID == uid) == null)//如果列表中不存在该联系人则插入一个
                {
                    ContactInfo curitem = GlobalData.AllContact.FirstOrDefault(c => c.UserID == uid);
                    if (curitem != null)
                    {
                        ChatMembers.Add(curitem);
                        chatcc.InsertContactInfo(curitem);
                    }
                }
                foreach (ContactInfo item in ChatMembers)
                {
                    if (item.UserID == uid)
                    {
                        item.IsUnread = state;
                        break;
                    }
                }
                // The stored unread flag is written even when no matching contact was found in the
                // list.
                chatcc.UpdateUnread(uid, state);
                chatcc.Dispose();
            }
        }
        public void GetAllChatMembers()
        {
            ChatContacts chatContacts = new ChatContacts();
            List<ContactInfo> result = chatContacts.GetChatContacts();
            // An empty stored list leaves the current ChatMembers untouched.
            if (result != null && result.Count > 0)
            {
                ChatMembers.Clear();
                foreach (ContactInfo item in result)
                {
                    // Each stored entry is mapped by MemberID to the shared contact object, which
                    // takes the stored unread flag; entries with no matching contact are dropped,
                    // and the stored order is kept.
                    ContactInfo curitem = GlobalData.AllContact.FirstOrDefault(c => c.MemberID == item.MemberID);
                    if (curitem != null)
                    {
                        curitem.IsUnread = item.IsUnread;
                        ChatMembers.Add(curitem);
                    }
                }
            }
            chatContacts.Dispose();
        }
    }
}
