using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Lists the user's profiles grouped by sensor, the groups in the sensors' order. With a sensor
    /// and a type only that sensor's profiles of that type are listed. A profile change broadcast
    /// reloads the list from the local store.
    /// </summary>
    class ProfileListVM : BaseDataLoadVM<List<Profile>>, INotifyPropertyChanged, BroadcastReceiver
    {
        public new event PropertyChangedEventHandler PropertyChanged;

        private Sensor sensor;
        private ProfileType? profileType;

        public List<ProfileListGroup> Groups { get; private set; }

        public ProfileListVM(IBaseView view, Sensor sensor, ProfileType? profileType) : base(view, false)
        {
            this.sensor = sensor;
            this.profileType = profileType;
            // The first load, with a sync, runs when the page appears.
            IsDataDirty = true;

            BroadcastManager.Instance.RegisterWeak(this);
        }

        protected override bool IsEmptyResult(List<Profile> result)
        {
            return result.Count == 0;
        }

        protected override async Task<List<Profile>> loadDataAsyncImpl(bool silentUpdate)
        {
            return await DataManager.DefaultManager.GetProfilesAsync(!silentUpdate, sensor?.Id, profileType);
        }

        /// <summary>
        /// Profiles keep the name order they are loaded in within their group.
        /// </summary>
        protected override void onLoadSuccess(List<Profile> result)
        {
            Dictionary<int, ProfileListGroup> bySensor = new Dictionary<int, ProfileListGroup>();
            List<ProfileListGroup> groups = new List<ProfileListGroup>();
            foreach (Profile profile in result)
            {
                if (!bySensor.TryGetValue(profile.SensorId, out ProfileListGroup group))
                {
                    Sensor s = profile.Sensor;
                    group = new ProfileListGroup(s == null ? int.MaxValue : s.UIOrder, s?.Description);
                    bySensor[profile.SensorId] = group;
                    groups.Add(group);
                }
                group.Add(profile);
            }
            groups.Sort((a, b) => a.Index.CompareTo(b.Index));
            setGroups(groups);
        }

        protected override void OnEmptyResult()
        {
            base.OnEmptyResult();
            setGroups(new List<ProfileListGroup>());
        }

        private void setGroups(List<ProfileListGroup> groups)
        {
            Groups = groups;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Groups)));
        }

        public void OnBroadcastReceived(string message)
        {
            // Reloads at once, silently, while the list is shown, otherwise when it appears.
            if (message == BroadcastMessages.PROFILES_CHANGES)
            {
                IsDataDirty = true;
            }
        }
    }
}
