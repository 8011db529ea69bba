/*
 * These tests write to the local store in the data folder set up by TestData, dispose the store
 * objects, and open new ones to act as a restart. They cover the remembered sign-in, per-contact
 * chat lines, chat-list order and unread marks, and system messages. The store is shared by all
 * tests, so checks either filter to this test's own ids or read only the last row.
 */
using System.Collections.Generic;
using System.Linq;
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.Universals.DBQuery;
using HomeWorking.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace HomeWorking.Tests
{
    public class LocalStoreTests
    {
        [Fact]
        public void RememberedSignInSurvivesARestart()
        {
            using (StartUser user = new StartUser())
            {
                user.UpdateRememberPwd(1);
                user.UpdateUser("alice", CryptoService.Encrypt("pw"));
                user.UpdateAuto(1);
                // The later write wins, so after the restart Auto reads 0.
                user.UpdateAuto(0);
            }

            using (StartUser user = new StartUser())
            {
                user.GetStartUserInfo();
                Assert.Equal("alice", user.Account);
                // The password is stored in encrypted form and is only readable through Decrypt.
                Assert.Equal("pw", CryptoService.Decrypt(user.Pwd));
                Assert.Equal(1, user.RememberPwd);
                Assert.Equal(0, user.Auto);
            }
        }

        [Fact]
        public void ChatLinesAreStoredPerContactAndDeleted()
        {
            // A second contact's message is written first, to prove that deleting m1's messages
            // leaves m2's in place.
            using (MicroMsg other = new MicroMsg("m2"))
            {
                other.InsertMsg(new ChatMsg { UserID = "m2", SendTime = "2026-01-01 09:00:00", Msg = "other", MsgType = "1" });
            }
            using (MicroMsg msg = new MicroMsg("m1"))
            {
                // An empty history gives null rather than throwing.
                Assert.Null(msg.GetLatestChatMsg());
                msg.InsertMsg(new ChatMsg { UserID = "m1", SendTime = "2026-01-01 10:00:00", Msg = "first", MsgType = "1" });
                msg.InsertMsg(new ChatMsg { UserID = "me", SendTime = "2026-01-01 10:01:00", Msg = "second", MsgType = "2" });

                ChatMsg latest = msg.GetLatestChatMsg();
                Assert.Equal(new[] { "me", "2026-01-01 10:01:00", "second", "2" }, new[] { latest.UserID, latest.SendTime, latest.Msg, latest.MsgType });
                // Messages are returned in the order they were inserted.
                Assert.Equal(new[] { "first", "second" }, msg.GetChatMsgs().Select(m => m.Msg));

                msg.DeleteContactMessage("m1");
                Assert.Null(msg.GetLatestChatMsg());
            }
            using (MicroMsg other = new MicroMsg("m2"))
            {
                Assert.Equal("other", other.GetLatestChatMsg().Msg);
            }
        }

        private static List<ContactInfo> Contacts()
        {
            // Builds a new list on each call, so the restart does not reuse the contact objects
            // changed before it.
            return JsonConvert.DeserializeObject<List<ContactInfo>>("[{\"sUserID\":\"c1\",\"sName\":\"One\"},{\"sUserID\":\"c2\",\"sName\":\"Two\"},{\"sUserID\":\"c3\",\"sName\":\"Three\"}]");
        }

        [Fact]
        public void ChatListOrderAndUnreadMarksSurviveARestart()
        {
            GlobalData.AllContact = Contacts();
            ContactInfoViewModel vm = new ContactInfoViewModel();
            vm.AddChatMember("c1");
            vm.AddChatMember("c2");
            vm.AddChatMember("c3");
            vm.SetContactMsgUnreadState("c1", "1");
            // Marks c1 unread and moves it to the top of the list before the restart.
            vm.ItemMoveToTop("c1");
            using (MicroMsg msg = new MicroMsg("c2"))
            {
                msg.InsertMsg(new ChatMsg { UserID = "c2", SendTime = "2026-01-01 10:00:00", Msg = "hi", MsgType = "1" });
            }

            GlobalData.AllContact = Contacts();
            ContactInfoViewModel restarted = new ContactInfoViewModel();
            restarted.GetAllChatMembers();
            // Keeps only this test's contacts, since the shared store may hold chat members from
            // other tests.
            List<ContactInfo> mine = restarted.ChatMembers.Where(c => c.UserID.StartsWith("c")).ToList();
            // After the restart the order is c1, c3, c2. Only c1 keeps its unread mark.
            Assert.Equal(new[] { "c1", "c3", "c2" }, mine.Select(c => c.UserID));
            Assert.Equal(new[] { "1", "0", "0" }, mine.Select(c => c.IsUnread));

            // Deleting the chat record removes c2 from the list, from the ChatContacts table and
            // from its message history.
            restarted.DeleteChartRecord("c2");
            Assert.DoesNotContain(restarted.ChatMembers, c => c.UserID == "c2");
            using (ChatContacts chats = new ChatContacts())
            {
                Assert.DoesNotContain(chats.GetChatContacts(), c => c.MemberID == "c2");
            }
            using (MicroMsg msg = new MicroMsg("c2"))
            {
                Assert.Null(msg.GetLatestChatMsg());
            }
        }

        [Fact]
        public void SystemMessagesAreReadBack()
        {
            SysMsg sent = JsonConvert.DeserializeObject<SysMsg>("{\"sMessageType\":\"1\",\"sMessage\":\"Ann asks to enter\",\"sAuthorityDetails\":\"room 3\",\"sSendTime\":\"2026-01-01 10:00:00\"}");
            using (SysInfo sys = new SysInfo())
            {
                sys.InsertMsg(sent);
            }

            using (SysInfo sys = new SysInfo())
            {
                // Reads the last row, because earlier tests may have written system messages to
                // the same store.
                SysMsg read = sys.GetSysMsgs().Last();
                // The JSON fields map to MsgType, Msg, AuthorityDetails and MsgTime, and they come
                // back unchanged after a reopen.
                Assert.Equal(new[] { "1", "Ann asks to enter", "room 3", "2026-01-01 10:00:00" }, new[] { read.MsgType, read.Msg, read.AuthorityDetails, read.MsgTime });
            }
        }
    }
}
