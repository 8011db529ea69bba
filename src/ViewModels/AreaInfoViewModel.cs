/*
 * Keeps one shared view model holding two observable area lists: all areas, and meeting areas
 * sorted by name. Each list is filled once, from GlobalData or from a passed-in list, and only
 * while it is still null. SetCurrentArea marks one area id as here in both lists. UpdateMyLocation
 * copies a matching area's id and name into the contact detail, but only when that detail belongs
 * to GlobalData.UserID.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HomeWorking.Models;
using HomeWorking.Universals;
using MVVM;

namespace HomeWorking.ViewModels
{
    public class AreaInfoViewModel : ViewModelBase
    {
        private static object _lock = new object();
        private static AreaInfoViewModel instance;

        internal static AreaInfoViewModel Instance
        {
            get
            {
                // The check outside the lock skips locking once the instance exists; the second
                // check inside the lock stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new AreaInfoViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private ObservableCollection<AreaInfo> areaInfos;
        /// <summary>
        /// 所有分区信息(加入到地图中)
        /// </summary>
        public ObservableCollection<AreaInfo> AreaInfos
        {
            get { return areaInfos; }
            set
            {
                areaInfos = value;
                RaisePropertyChanged(() => AreaInfos);
            }
        }

        private ObservableCollection<AreaInfo> meetingAreaInfos;
        /// <summary>
        /// 所有分区信息(加入到地图中)
        /// </summary>
        public ObservableCollection<AreaInfo> MeetingAreaInfos
        {
            get { return meetingAreaInfos; }
            set
            {
                meetingAreaInfos = value;
                RaisePropertyChanged(() => MeetingAreaInfos);
            }
        }

        public void GetAreaInfos()
        {
            // Runs only while AreaInfos is null, so a later call keeps the first list even if
            // GlobalData.AreaInfos has since changed.
            if (AreaInfos == null && GlobalData.AreaInfos != null)
            {
                // Copies the elements into a new collection, so adding to or removing from
                // AreaInfos leaves GlobalData's list unchanged, though the AreaInfo objects are
                // shared.
                AreaInfos = new ObservableCollection<AreaInfo>(GlobalData.AreaInfos);
            }
        }

        public void GetAreaInfos(List<AreaInfo> areas)
        {
            if (AreaInfos == null && areas != null)
            {
                AreaInfos = new ObservableCollection<AreaInfo>(areas);
            }
        }

        public void GetMeetingAreaInfos()
        {
            if (MeetingAreaInfos == null && GlobalData.MeetingAreaInfos != null)
            {
                // Orders ascending by AreaName, so areas named "B", "A" appear as "A", "B".
                MeetingAreaInfos = new ObservableCollection<AreaInfo>(GlobalData.MeetingAreaInfos.OrderBy(a => a.AreaName));
            }
        }

        public void GetMeetingAreaInfos(List<AreaInfo> areas)
        {
            if (MeetingAreaInfos == null && areas != null)
            {
                // OrderBy plus ToList builds a new list, so the caller's list keeps its original
                // order.
                areas = areas.OrderBy(a => a.AreaName).ToList();
                MeetingAreaInfos = new ObservableCollection<AreaInfo>(areas);
            }
        }

        public void SetCurrentArea(string areaId)
        {
            if (AreaInfos != null)
            {
                // IsHere holds the strings "true" or "false". Every area is rewritten, so if no id
                // matches, all of them end up "false".
                foreach (var area in AreaInfos)
                {
                    if (area.AreaId == areaId)
                    {
                        area.IsHere = "true";
                    }
                    else
                    {
                        area.IsHere = "false";
                    }
                }
            }

            if (MeetingAreaInfos != null)
            {
                foreach (var area in MeetingAreaInfos)
                {
                    if (area.AreaId == areaId)
                    {
                        area.IsHere = "true";
                    }
                    else
                    {
                        area.IsHere = "false";
                    }
                }
            }
        }

        public void UpdateMyLocation(string locationId)
        {
            // Leaves the detail untouched when it is null or shows another user's contact.
            if (ContactInfoViewModel.Instance.DetailInfo != null && ContactInfoViewModel.Instance.DetailInfo.UserID == GlobalData.UserID)
            {
                if (GlobalData.AreaInfos != null)
                {
                    var area = GlobalData.AreaInfos.FirstOrDefault(p => p.AreaId == locationId);
                    if (area != null)
                    {
                        ContactInfoViewModel.Instance.DetailInfo.LocationID = area.AreaId;
                        ContactInfoViewModel.Instance.DetailInfo.Location = area.AreaName;
                    }
                }

                // Runs after the general lookup, so if an id is in both lists, the meeting area's
                // name is the one kept. If neither list has the id, the location stays as it was.
                if (GlobalData.MeetingAreaInfos != null)
                {
                    var area = GlobalData.MeetingAreaInfos.FirstOrDefault(p => p.AreaId == locationId);
                    if (area != null)
                    {
                        ContactInfoViewModel.Instance.DetailInfo.LocationID = area.AreaId;
                        ContactInfoViewModel.Instance.DetailInfo.Location = area.AreaName;
                    }
                }
            }
        }
    }
}
