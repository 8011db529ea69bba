/*
 * Shows the contact and department lists from the ContactInfoViewModel singleton, plus either a
 * department's member grid or one person's detail pane. On Loaded it binds to the view model,
 * subscribes to three static OfficeSceneManager events and requests details for GlobalData.UserID;
 * Unloaded removes those handlers. Selecting a row highlights it and either requests that person's
 * details or loads the group's members. The search box filters the contact view by group tag or
 * name.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using HomeWorking.Models;
using HomeWorking.SceneManager;
using HomeWorking.Universals;
using HomeWorking.ViewModels;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// Contacts.xaml 的交互逻辑
    /// </summary>
    public partial class Contacts : UserControl
    {
        ContactInfoViewModel civm;
        OfficeSceneManager SceneManager;
        public Contacts()
        {
            InitializeComponent();
            this.Loaded += Contacts_Loaded;
            this.Unloaded += Contacts_Unloaded;
          
        }

        /// <summary>
        /// The events are static, so without this removal the manager would keep the control alive
        /// and keep calling it after it leaves the tree.
        /// </summary>
        private void Contacts_Unloaded(object sender, RoutedEventArgs e)
        {
            OfficeSceneManager.ContactDetailCallback -= OfficeSceneManager_ContactDetailCallback;
            OfficeSceneManager.DeleteContactInfo -= OfficeSceneManager_DeleteContact;
            OfficeSceneManager.DeleteDepartment -= OfficeSceneManager_DeleteDepartment;
        }

        /// <summary>
        /// Loaded can run again after Unloaded, and the matching removal keeps handlers from
        /// stacking. The detail request is sent only after the handlers are attached.
        /// </summary>
        private void Contacts_Loaded(object sender, RoutedEventArgs e)
        {
            this.SceneManager = OfficeSceneManager.Instance;
            civm = ContactInfoViewModel.Instance;
            this.DataContext = civm;
            OfficeSceneManager.ContactDetailCallback += OfficeSceneManager_ContactDetailCallback;
            OfficeSceneManager.DeleteContactInfo += OfficeSceneManager_DeleteContact;
            OfficeSceneManager.DeleteDepartment += OfficeSceneManager_DeleteDepartment;
            SceneManager.SentMessage((int)SendType.GetPersonDetail, GlobalData.UserID);
        }

        /// <summary>
        /// The department id arrives as the sender; a sender that is not a string becomes null and
        /// is passed on as is.
        /// </summary>
        private void OfficeSceneManager_DeleteDepartment(object sender, EventArgs e)
        {
            string sourceStr = sender as string;
            ContactInfoViewModel.Instance.DeleteDepartment(sourceStr);
        }

        private void OfficeSceneManager_DeleteContact(object sender, EventArgs e)
        {
            string sourceStr = sender as string;
            if (!string.IsNullOrEmpty(sourceStr))
            {
                civm.DeleteContactInfo(sourceStr);
            }
        }

        /// <summary>
        /// The event carries the detail object as its sender; a sender of any other type sets
        /// DetailInfo to null.
        /// </summary>
        private void OfficeSceneManager_ContactDetailCallback(object sender, EventArgs e)
        {
            civm.DetailInfo = sender as ContactDetailInfo;
        }

        //标记当前选中的联系人
        ContactItem contactTemp;
        /// <summary>
        /// Re-raises the wheel input as a MouseWheel event on the list itself, with the same
        /// device, timestamp and delta; the preview event is not marked handled.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = ListView.MouseWheelEvent,
                Source = sender
            };

            var lv = sender as ListView;
            lv.RaiseEvent(eventArg);
        }
        private void ContactItem_Selected(object sender, EventArgs e)
        {
            ContactItem ci = sender as ContactItem;
            //写头像
            gridAvatars.Visibility = Visibility.Collapsed;
            gridDetail.Visibility = Visibility.Visible;

            this.DetailView.SetDetail(ci.AvatarUrl, ci.ContactName);
            ItemSelectStyle(ci);
            SceneManager.SentMessage((int)SendType.GetPersonDetail, ci.Uid);
        }

        /// <summary>
        /// Seven or more members centre the list, while six or fewer stay left-aligned. The count
        /// is read right after GetGroupMembers, so it reflects whatever that call has already
        /// added.
        /// </summary>
        private void Department_Selected(object sender, EventArgs e)
        {
            ContactItem ci = sender as ContactItem;
            gridAvatars.Visibility = Visibility.Visible;
            gridDetail.Visibility = Visibility.Collapsed;
            this.txtTitle.Text = ci.ContactName;
            ItemSelectStyle(ci);
            ContactInfoViewModel.Instance.selectedDepartMentId = (ci.Uid);
            ContactInfoViewModel.Instance.GetGroupMembers(ci.Uid);
            if (lvMembers.Items.Count > 6)
            {
                lvMembers.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                lvMembers.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }
        /// <summary>
        /// Keeps only one highlighted row across both lists: the previous row is set to "0" before
        /// the new one gets "1". Clicking A and then B leaves only B highlighted.
        /// </summary>
        void ItemSelectStyle(ContactItem ci)
        {
            if (contactTemp != null)
            {
                contactTemp.IsContactsChecked = "0";
            }
            ci.IsContactsChecked = "1";
            contactTemp = ci;
        }

        /// <summary>
        /// Items that are not ContactInfo keep their default acceptance, and an empty search
        /// accepts every item. Otherwise an item passes if its GroupTag equals the upper-cased text
        /// ("z" matches tag "Z") or its Name contains the text, with case-sensitive matching.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            string filterConditon = this.sbTxt.Txt;
            ContactInfo p = e.Item as ContactInfo;
            if (p != null)
            {
                if (string.IsNullOrEmpty(filterConditon))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = p.GroupTag == filterConditon.ToUpper() || p.Name.Contains(filterConditon);
                }
            }
        }

        /// <summary>
        /// Refresh reruns the filter over every item. FindResource throws if the key is missing, so
        /// the null check only catches a resource of another type.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            CollectionViewSource viewSource = this.FindResource("ContactDetailsData") as CollectionViewSource;
            if (viewSource != null)
            {
                viewSource.View.Refresh();
            }
            this.lvContacts.UpdateLayout();
        }

        private void SbTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            this.expGroup.IsExpanded = false;
        }
    }
}
