/*
 * These tests cover the helpers in Universals. They check contact grouping by first letter, when a
 * time line should be printed, password encryption, the MD5 login hash, in-place contact updates
 * in GlobalData, and the error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HomeWorking.Models;
using HomeWorking.Universals;
using HomeWorking.ViewModels;
using Xunit;

namespace HomeWorking.Tests
{
    public class UniversalsTests
    {
        [Fact]
        public void ContactsAreGroupedByFirstLetterWithHashLast()
        {
            // Two names are Chinese, one starts with a digit and one is lowercase Latin, covering
            // each kind of group tag.
            GlobalData.AllContact = new List<ContactInfo>
            {
                new ContactInfo { UserID = "1", Name = "张三" },
                new ContactInfo { UserID = "2", Name = "1号" },
                new ContactInfo { UserID = "3", Name = "李四" },
                new ContactInfo { UserID = "4", Name = "bob" },
            };
            ContactInfoViewModel vm = new ContactInfoViewModel();
            vm.GetContacts();

            // The Chinese names are tagged by initial letter, the lowercase name by its capital
            // letter, and the digit-led name gets "#", which sorts after all letters.
            Assert.Equal(new[] { "B", "L", "Z", "#" }, vm.ContactInfos.Select(c => c.GroupTag));
            Assert.Equal(new[] { "bob", "李四", "张三", "1号" }, vm.ContactInfos.Select(c => c.Name));
        }

        [Fact]
        public void TimeLineIsNeededOnlyAfterAReadableOldTime()
        {
            // A readable time ten minutes ago needs a line, the current time does not, and text
            // that cannot be parsed gives false instead of throwing.
            Assert.True(Utility.NeedPrintDataTime(DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss")));
            Assert.False(Utility.NeedPrintDataTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            Assert.False(Utility.NeedPrintDataTime("yesterday"));
        }

        [Fact]
        public void RememberedPasswordIsStoredEncryptedAndReadBack()
        {
            string stored = CryptoService.Encrypt("s3cret密码");

            // The stored form differs from the input and does not contain its ASCII part. The
            // round trip keeps the Chinese characters.
            Assert.NotEqual("s3cret密码", stored);
            Assert.DoesNotContain("s3cret", stored);
            Assert.Equal("s3cret密码", CryptoService.Decrypt(stored));
        }

        [Fact]
        public void LoginHashIsLowerCaseHexMd5()
        {
            // The known MD5 of "123456", written as 32 lowercase hex digits.
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", CryptoService.GetMd5Hash("123456"));
        }

        [Fact]
        public void ContactUpdatesChangeOnlyTheNamedEntry()
        {
            ContactInfo a = new ContactInfo { UserID = "a", Name = "Ann", IsOnline = "false", DepartmentID = "d1" };
            ContactInfo b = new ContactInfo { UserID = "b", Name = "Ben", IsOnline = "false", DepartmentID = "d1" };
            GlobalData.AllContact = new List<ContactInfo> { a, b };

            GlobalData.UpdataContact(new ContactInfo { UserID = "a", Name = "Anna", IsOnline = "true", DepartmentID = "d2", PlatForm = "windows", IsDeparture = "false", AvatarUrl = "http://x/a.png" });
            // The online-state update finds its contact through MemberID and changes only online
            // state, platform and departure.
            GlobalData.UpdataContactOnlineState(new ContactInfo { MemberID = "b", IsOnline = "true", PlatForm = "ios", IsDeparture = "true" });
            // An unknown id "c" is appended after a and b, not dropped.
            GlobalData.UpdataContact(new ContactInfo { UserID = "c", Name = "Cat" });

            Assert.Equal(new object[] { "Anna", "true", "d2", "windows", "false", "http://x/a.png" }, new object[] { a.Name, a.IsOnline, a.DepartmentID, a.PlatForm, a.IsDeparture, a.AvatarUrl });
            // Ben keeps his name and department d1 because the online-state update does not touch
            // them.
            Assert.Equal(new object[] { "Ben", "true", "d1", "ios", "true" }, new object[] { b.Name, b.IsOnline, b.DepartmentID, b.PlatForm, b.IsDeparture });
            Assert.Equal(new[] { "a", "b", "c" }, GlobalData.AllContact.Select(c => c.UserID));
        }

        [Fact]
        public void ErrorsAreWrittenToTheLogFile()
        {
            LogHelper.WriteErrorLog("UniversalsTests", new InvalidOperationException("broken pipe 42"));

            // The log is written under the test data folder as Logs/error.log and contains both
            // the source name and the exception message.
            string log = File.ReadAllText(Path.Combine(TestData.DataDir, "Logs", "error.log"));
            Assert.Contains("UniversalsTests", log);
            Assert.Contains("broken pipe 42", log);
        }
    }
}
