/*
 * These tests feed engine-style JSON payloads into ContactInfoViewModel and AreaInfoViewModel,
 * then check their lists, GlobalData and the events sent back to the engine. Each test rebuilds
 * GlobalData before it starts, because GlobalData, the view-model singletons and
 * OfficeSceneManager.Instance are shared and keep their state between tests. Outgoing calls are
 * checked through m_3dInterface.SentEvents, which records each SendEvent in call order. Earlier
 * events stay in that list, so a test either reads only the newest entry or clears the list first.
 */
using System.Collections.Generic;
using System.Linq;
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using HomeWorking.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace HomeWorking.Tests
{
    /// <summary>
    /// What the engine's data events hand to the view models, with payloads in the engine's JSON.
    /// </summary>
    public class EngineEventTests
    {
        private static T Json<T>(string json)
        {
            // Turns single quotes into double quotes so payloads can be written without escaping.
            // A value that contains an apostrophe would be turned into a quote as well, so test
            // values must not contain one.
            return JsonConvert.DeserializeObject<T>(json.Replace('\'', '"'));
        }

        /// <summary>
        /// The directory after 4013 and 4014: u1 and u2 in d1, u3 in no department, and u1's card
        /// open.
        /// </summary>
        private static ContactInfoViewModel Directory()
        {
            // Counts and flags are strings, as in the engine's JSON. The entry with an empty id is
            // the no-department group, which has a count of 1 for u3.
            GlobalData.Departments = Json<List<DepartmentInfo>>("[{'sDeptId':'d1','sDeptName':'Sales','nUserNum':'2'},{'sDeptId':'','sDeptName':'','nUserNum':'1'}]");
            GlobalData.AllContact = Json<List<ContactInfo>>("[{'sUserID':'u1','sName':'Ann','sDeptId':'d1','bIsOnLine':'false'},{'sUserID':'u2','sName':'Ben','sDeptId':'d1','bIsOnLine':'false'},{'sUserID':'u3','sName':'Cy','sDeptId':''}]");
            ContactInfoViewModel vm = new ContactInfoViewModel();
            vm.GetDepartmentInfos();
            vm.GetContacts();
            // Opens u1's card, so tests can check whether changes to u1 or to its department reach
            // the card.
            vm.DetailInfo = Json<ContactDetailInfo>("{'sUserId':'u1','sName':'Ann','sDeptName':'Sales'}");
            return vm;
        }

        private static KeyValuePair<int, string> LastSent()
        {
            // Reads only the newest recorded event, because the list also holds events from
            // earlier tests.
            return OfficeSceneManager.Instance.m_3dInterface.SentEvents.Last();
        }

        private static string Count(ContactInfoViewModel vm, string departmentId)
        {
            // Single throws if the department is missing or listed twice. MemberCount is text, so
            // expected counts are strings like "2".
            return vm.DepartmentInfos.Single(d => d.ID == departmentId).MemberCount;
        }

        [Fact]
        public void ContactUpdatesReachTheListsAndRefreshTheOpenCard()
        {
            ContactInfoViewModel vm = Directory();
            // Puts u2 in the chat list so the online-state update can be checked there as well.
            vm.ChatMembers.Add(GlobalData.AllContact[1]);

            vm.UpdateContact(Json<ContactInfo>("{'sUserID':'u1','sName':'Zoe','sDeptId':'d1','bIsOnLine':'true','sPlatform':'windows','bIsDeparture':'false','sPicAdd':'http://x/z.png'}"));
            // Updating u1 while u1's card is open sends protocol 1006 with the user id as its
            // text.
            Assert.Equal(new KeyValuePair<int, string>(1006, "u1"), LastSent());
            vm.UpdateContactOnlineState(Json<ContactInfo>("{'sUserID':'u2','bIsOnLine':'true','sPlatform':'android','bIsDeparture':'true'}"));
            // u9 is not in the directory, so this update adds it as a new contact.
            vm.UpdateContact(Json<ContactInfo>("{'sUserID':'u9','sName':'New'}"));

            ContactInfo ann = vm.ContactInfos.Single(c => c.UserID == "u1");
            // The group tag follows the new name, so Zoe is tagged Z.
            Assert.Equal(new[] { "Zoe", "Z", "true", "windows", "http://x/z.png" }, new[] { ann.Name, ann.GroupTag, ann.IsOnline, ann.PlatForm, ann.AvatarUrl });
            ContactInfo ben = vm.ChatMembers.Single();
            Assert.Equal(new[] { "Ben", "true", "android", "true" }, new[] { ben.Name, ben.IsOnline, ben.PlatForm, ben.IsDeparture });
            Assert.Contains(vm.ContactInfos, c => c.UserID == "u9");
            // Neither the online update for u2 nor the new contact u9 is followed by a different
            // event.
            Assert.Equal(new KeyValuePair<int, string>(1006, "u1"), LastSent());
        }

        [Fact]
        public void AddedAndDeletedContactsChangeTheirDepartmentsCount()
        {
            ContactInfoViewModel vm = Directory();
            // Selecting d1 makes GroupMembers list d1's members, so the test can watch that list
            // change.
            vm.selectedDepartMentId = "d1";
            vm.ChatMembers.Add(GlobalData.AllContact[1]);

            vm.AddContactInfo(Json<ContactInfo>("{'sUserID':'u4','sName':'Dee','sDeptId':'d1'}"));
            // Adding u4 raises d1's count from 2 to 3.
            Assert.Equal("3", Count(vm, "d1"));
            Assert.Equal(new[] { "u1", "u2", "u4" }, vm.GroupMembers.Select(c => c.UserID));

            // Deleting u2 removes it from the chat list, from AllContact and from the group, and
            // d1's count drops from 3 to 2.
            vm.DeleteContactInfo("u2");
            Assert.Equal("2", Count(vm, "d1"));
            Assert.Empty(vm.ChatMembers);
            Assert.DoesNotContain(GlobalData.AllContact, c => c.UserID == "u2");
            Assert.Equal(new[] { "u1", "u4" }, vm.GroupMembers.Select(c => c.UserID));
        }

        [Fact]
        public void DepartmentChangesMoveMembersAndRecountNoDepartment()
        {
            ContactInfoViewModel vm = Directory();

            vm.AddDepartment(Json<DepartmentInfo>("{'sDeptId':'d2','sDeptName':'Ops','nUserNum':'0'}"));
            // The new department is added after the no-department entry, and
            // GlobalData.Departments grows from 2 to 3.
            Assert.Equal(new[] { "d1", "", "d2" }, vm.DepartmentInfos.Select(d => d.ID));
            Assert.Equal(3, GlobalData.Departments.Count);

            vm.UpdateDepartment(Json<DepartmentInfo>("{'sDeptId':'d1','sDeptName':'Sales EU'}"));
            Assert.Equal("Sales EU", GlobalData.Departments[0].Name);
            // The rename also reaches the open card, because u1 belongs to d1.
            Assert.Equal("Sales EU", vm.DetailInfo.DepartmentName);

            vm.UpdateContactDepartmentInfo(Json<ContactDepartmentInfo>("{'sDeptId':'d2','tMemberList':['u1','u3']}"));
            // Starting from d1, d1 and empty for u1, u2 and u3, the move gives d2, d1, d2. d2 now
            // counts 2, and the no-department count falls from 1 to 0 because u3 left it.
            Assert.Equal(new[] { "d2", "d1", "d2" }, GlobalData.AllContact.Select(c => c.DepartmentID));
            Assert.Equal("2", Count(vm, "d2"));
            Assert.Equal("0", Count(vm, ""));

            // Clearing the list ensures the 1006 checked below comes from DeleteDepartment alone.
            OfficeSceneManager.Instance.m_3dInterface.SentEvents.Clear();
            vm.DeleteDepartment("d2");
            Assert.DoesNotContain(vm.DepartmentInfos, d => d.ID == "d2");
            Assert.DoesNotContain(GlobalData.Departments, d => d.ID == "d2");
            // The members of the deleted department, u1 and u3, fall back to no department, which
            // then counts 2. Because u1's card is open, its change sends 1006.
            Assert.Equal(new[] { "", "d1", "" }, GlobalData.AllContact.Select(c => c.DepartmentID));
            Assert.Equal("2", Count(vm, ""));
            Assert.Equal(new KeyValuePair<int, string>(1006, "u1"), LastSent());

            // The department list is not loaded yet.
            vm = new ContactInfoViewModel();
            // Without GetDepartmentInfos there are no department entries to recount, yet
            // AllContact still changes. The contacts go from empty, d1, empty to d1, d1, empty,
            // and deleting d1 then leaves all three empty.
            vm.UpdateContactDepartmentInfo(Json<ContactDepartmentInfo>("{'sDeptId':'d1','tMemberList':['u1']}"));
            vm.DeleteDepartment("d1");
            Assert.Equal(new[] { "", "", "" }, GlobalData.AllContact.Select(c => c.DepartmentID));
            Assert.Equal(3, vm.GroupMembers.Count);
        }

        [Fact]
        public void UtfTextWithAnOddByteCountGoesToTheEngineWhole()
        {
            // The text is 11 bytes in UTF-8, an odd count, and the engine must record it
            // unchanged.
            OfficeSceneManager.Instance.SentMessage1(1001, "{'n':'abc'}");
            Assert.Equal(new KeyValuePair<int, string>(1001, "{'n':'abc'}"), LastSent());
        }

        private static void Areas()
        {
            GlobalData.AreaInfos = Json<List<AreaInfo>>("[{'sMeetingId':'a1','sMeetName':'Desk'},{'sMeetingId':'a2','sMeetName':'Lab'}]");
            // The rooms are given with Room B first, so any sorting shows up in the order.
            GlobalData.MeetingAreaInfos = Json<List<AreaInfo>>("[{'sMeetingId':'m1','sMeetName':'Room B'},{'sMeetingId':'m2','sMeetName':'Room A'}]");
        }

        [Fact]
        public void MeetingRoomsAreSortedAndOnlyTheCurrentAreaIsMarked()
        {
            Areas();
            AreaInfoViewModel vm = new AreaInfoViewModel();
            vm.GetAreaInfos();
            vm.GetMeetingAreaInfos();
            // Meeting rooms come out sorted by name, so m2 (Room A) comes before m1 (Room B).
            Assert.Equal(new[] { "Room A", "Room B" }, vm.MeetingAreaInfos.Select(a => a.AreaName));

            vm.SetCurrentArea("m1");
            // Only m1, now last after sorting, is marked. The two ordinary areas and m2 stay
            // false.
            Assert.Equal(new[] { "false", "false", "false", "true" }, vm.AreaInfos.Concat(vm.MeetingAreaInfos).Select(a => a.IsHere));
        }

        [Fact]
        public void OnlyTheSignedInUsersOpenCardFollowsTheirLocation()
        {
            Areas();
            GlobalData.UserID = "me";
            ContactInfoViewModel.Instance.DetailInfo = Json<ContactDetailInfo>("{'sUserId':'me','sMeetName':'Desk','sMeetingId':'a1'}");
            // The card belongs to the signed-in user, so moving to m2 sets both the room name and
            // the room id.
            AreaInfoViewModel.Instance.UpdateMyLocation("m2");
            Assert.Equal(new[] { "Room A", "m2" }, new[] { ContactInfoViewModel.Instance.DetailInfo.Location, ContactInfoViewModel.Instance.DetailInfo.LocationID });

            ContactInfoViewModel.Instance.DetailInfo = Json<ContactDetailInfo>("{'sUserId':'other','sMeetName':'Desk','sMeetingId':'a1'}");
            AreaInfoViewModel.Instance.UpdateMyLocation("a2");
            // The card now belongs to someone else, so the move to a2 leaves it at Desk.
            Assert.Equal("Desk", ContactInfoViewModel.Instance.DetailInfo.Location);
        }
    }
}
