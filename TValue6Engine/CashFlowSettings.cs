using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// A document's (or the workspace's default) event groups, events and cash-flow defaults.
    /// </summary>
    /// <remarks>
    /// Group 0 holds the special events (Rate Change) and always comes first; at least one other
    /// group is always present. Every event belongs to a group of these settings.
    /// </remarks>
    public class CashFlowSettings : WorkspaceObject
    {
        internal CashFlowSettings(Workspace workspace, TValueDocument document) : this(workspace)
        {
            Document = document;
            if (document == null)
            {
                if (!LoadLines(workspace.SavedGroupLines, workspace.SavedEventLines))
                    SetFactoryGroupsAndEvents();
                ApplyTags();
            }
            else
            {
                CashFlowSettings defaults = workspace.DefaultCashFlowSettings;
                CopyScalars(defaults);
                CopyGroupsAndEvents(defaults, true);
            }
        }

        /// <summary>Empty settings, used as a source to copy from (factory values, a document file).</summary>
        private CashFlowSettings(Workspace workspace) : base(workspace)
        {
            CustomEventGroups = new CustomEventGroupCollection(this);
            CustomEvents = new CustomEventCollection();
        }

        /// <summary>The document these settings belong to; null for the workspace defaults.</summary>
        internal TValueDocument Document { get; private set; }

        public CustomEventGroupCollection CustomEventGroups { get; private set; }
        public CustomEventCollection CustomEvents { get; private set; }
        public TVCompoundPeriod DefaultCompoundPeriod { get; set; }
        public bool IsDefaultSecondEventDateSameAsFirst { get; set; }
        public bool IsSeriesInfoAlwaysVisible { get; set; }
        /// <summary>The event a new first line gets.</summary>
        public CustomEvent DefaultEvent { get; set; }

        /// <summary>Saves the groups, events and defaults as the workspace defaults.</summary>
        public void SaveSettingsAsDefault()
        {
            SaveSettingsAsDefault(CashFlowSettingsSave.All);
        }

        /// <summary>
        /// Tags saves DefaultCompoundPeriod, IsDefaultSecondEventDateSameAsFirst and
        /// IsSeriesInfoAlwaysVisible; All saves the groups, events and DefaultEvent as well, and
        /// throws when DefaultEvent is not allowed under the default compute method.
        /// </summary>
        public void SaveSettingsAsDefault(CashFlowSettingsSave what)
        {
            bool all = what == CashFlowSettingsSave.All;
            if (all)
                CommonValidation.ValidateCustomEvent(DefaultEvent, Workspace.DefaultComputeSettings.ComputeMethod);

            CashFlowSettings defaults = Workspace.DefaultCashFlowSettings;
            if (defaults != this)
            {
                defaults.CopyScalars(this);
                if (all)
                    defaults.CopyGroupsAndEvents(this, true);
            }

            SetTag(CashFlowSettingTags.DefaultCompoundPeriod, DefaultCompoundPeriod);
            SetTag(CashFlowSettingTags.IsDefaultSecondEventDateSameAsFirst, IsDefaultSecondEventDateSameAsFirst);
            SetTag(CashFlowSettingTags.IsSeriesInfoAlwaysVisible, IsSeriesInfoAlwaysVisible);
            if (all)
                SetTag(CashFlowSettingTags.DefaultEvent, DefaultEvent.ID);
            Workspace.WriteFile(all);
        }

        /// <summary>Adds a group with no events; throws when MAX_CUST_EVT_GROUPS groups (group 0 not counted) exist.</summary>
        public CustomEventGroup AddNewCustomEventGroup(string name, TVCustomGroupType type, bool include, bool isEditable)
        {
            CustomEventGroup group = new CustomEventGroup(this, -1, name, type, include, isEditable, false);
            CustomEventGroups.Add(group);
            return group;
        }

        /// <summary>Removes an editable group and its events; the last group besides group 0 stays.</summary>
        public void RemoveCustomEventGroup(CustomEventGroup group)
        {
            if (!CustomEventGroups.Contains(group))
                return;
            if (!group.IsEditable || CustomEventGroups.Count(g => g.ID != 0) == 1)
                throw new InvalidOperationException(string.Format("The group \"{0}\" cannot be removed. [E 2001]", group.Name));
            CustomEventGroups.Remove(group);
        }

        /// <summary>Restores the built-in groups, events and defaults.</summary>
        public void ResetToFactoryDefault()
        {
            CashFlowSettings factory = new CashFlowSettings(Workspace);
            factory.SetFactoryGroupsAndEvents();
            CopyScalars(factory);
            CopyGroupsAndEvents(factory, true);
        }

        private void SetFactoryGroupsAndEvents()
        {
            CustomEventGroups.Add(new CustomEventGroup(this, 0, "Special Events", TVCustomGroupType.LoanPayment, false, false, true));
            CustomEventGroups.Add(new CustomEventGroup(this, 1, PredefinedCustomGroupNames.LoanAndPayments, TVCustomGroupType.LoanPayment, true, false, true));
            AddEvent(new CustomEvent(1, 1, CustomEventBaseType.Positive, PredefinedCustomEventNames.Loan));
            AddEvent(new CustomEvent(2, 1, CustomEventBaseType.Negative, PredefinedCustomEventNames.Payment));
            AddEvent(new CustomEvent(3, 0, CustomEventBaseType.Special, PredefinedCustomEventNames.RateChange));
            DefaultCompoundPeriod = TVCompoundPeriod.Monthly;
            IsDefaultSecondEventDateSameAsFirst = false;
            IsSeriesInfoAlwaysVisible = false;
            DefaultEvent = CustomEvents.GetEventByID(1);
        }

        #region Copying and the workspace defaults

        private void CopyScalars(CashFlowSettings source)
        {
            DefaultCompoundPeriod = source.DefaultCompoundPeriod;
            IsDefaultSecondEventDateSameAsFirst = source.IsDefaultSecondEventDateSameAsFirst;
            IsSeriesInfoAlwaysVisible = source.IsSeriesInfoAlwaysVisible;
        }

        /// <summary>
        /// Takes the groups and events of source. The objects with a matching ID are kept, so the
        /// lines keep their events. replace makes these settings equal to source (DefaultEvent
        /// too); otherwise only the names are taken and missing groups and events added.
        /// </summary>
        internal void CopyGroupsAndEvents(CashFlowSettings source, bool replace)
        {
            if (replace)
            {
                foreach (CustomEvent ev in CustomEvents.Where(e => source.CustomEvents.GetEventByID(e.ID) == null).ToList())
                    RemoveEvent(ev);
                foreach (CustomEventGroup group in CustomEventGroups.Where(g => source.CustomEventGroups.GetEventGroupByID(g.ID) == null).ToList())
                    CustomEventGroups.Remove(group);
            }

            foreach (CustomEventGroup from in source.CustomEventGroups)
            {
                CustomEventGroup group = CustomEventGroups.GetEventGroupByID(from.ID);
                if (group == null)
                {
                    CustomEventGroups.Add(new CustomEventGroup(this, from.ID, from.Name, from.GroupType, from.Include, from.IsEditable, from.IsPredefined));
                    continue;
                }
                group.Name = from.Name;
                if (replace)
                    group.Include = from.Include;
            }

            foreach (CustomEvent from in source.CustomEvents)
            {
                CustomEvent ev = CustomEvents.GetEventByID(from.ID);
                if (ev == null)
                {
                    AddEvent(new CustomEvent(from.ID, from.GroupID, from.BaseType, from.Name));
                    continue;
                }
                ev.Name = from.Name;
                if (replace)
                {
                    ev.GroupID = from.GroupID;
                    ev.BaseType = from.BaseType;
                }
            }
            SyncFilteredEvents();

            if (replace)
                DefaultEvent = (source.DefaultEvent == null ? null : CustomEvents.GetEventByID(source.DefaultEvent.ID)) ?? FirstUsableEvent();
        }

        /// <summary>The workspace defaults: the saved tags, or the factory values where none is saved.</summary>
        internal void ApplyTags()
        {
            DefaultCompoundPeriod = GetTag(CashFlowSettingTags.DefaultCompoundPeriod, TVCompoundPeriod.Monthly);
            IsDefaultSecondEventDateSameAsFirst = GetTag(CashFlowSettingTags.IsDefaultSecondEventDateSameAsFirst, false);
            IsSeriesInfoAlwaysVisible = GetTag(CashFlowSettingTags.IsSeriesInfoAlwaysVisible, false);
            int id;
            CustomEvent ev = int.TryParse(GetString(CashFlowSettingTags.DefaultEvent), out id) ? CustomEvents.GetEventByID(id) : null;
            DefaultEvent = ev ?? FirstUsableEvent();
        }

        /// <summary>The lines of the Groups block of TValue6.wks.</summary>
        internal List<string> GroupLines()
        {
            return CustomEventGroups.Select(g => string.Join("\t", g.ID, g.GroupType, g.Include, g.IsEditable, g.IsPredefined, Workspace.Escape(g.Name))).ToList();
        }

        /// <summary>The lines of the Events block of TValue6.wks.</summary>
        internal List<string> EventLines()
        {
            return CustomEvents.Select(e => string.Join("\t", e.ID, e.GroupID, e.BaseType, Workspace.Escape(e.Name))).ToList();
        }

        /// <summary>Takes the groups and events from the blocks of TValue6.wks; false when a block is missing.</summary>
        private bool LoadLines(List<string> groupLines, List<string> eventLines)
        {
            if (groupLines == null || eventLines == null)
                return false;
            foreach (string line in groupLines)
            {
                string[] f = line.Split(new[] { '\t' }, 6);
                CustomEventGroups.Add(new CustomEventGroup(this, int.Parse(f[0]), Workspace.Unescape(f[5]),
                    (TVCustomGroupType)Enum.Parse(typeof(TVCustomGroupType), f[1]), bool.Parse(f[2]), bool.Parse(f[3]), bool.Parse(f[4])));
            }
            foreach (string line in eventLines)
            {
                string[] f = line.Split(new[] { '\t' }, 4);
                AddEvent(new CustomEvent(int.Parse(f[0]), int.Parse(f[1]),
                    (CustomEventBaseType)Enum.Parse(typeof(CustomEventBaseType), f[2]), Workspace.Unescape(f[3])));
            }
            return true;
        }

        #endregion

        #region Document file

        /// <summary>The settings as the document file keeps them.</summary>
        internal XElement ToXml()
        {
            XElement e = new XElement("CashFlowSettings",
                new XAttribute("DefaultCompoundPeriod", DefaultCompoundPeriod),
                new XAttribute("IsDefaultSecondEventDateSameAsFirst", IsDefaultSecondEventDateSameAsFirst),
                new XAttribute("IsSeriesInfoAlwaysVisible", IsSeriesInfoAlwaysVisible));
            if (DefaultEvent != null)
                e.Add(new XAttribute("DefaultEvent", DefaultEvent.ID));
            foreach (CustomEventGroup g in CustomEventGroups)
                e.Add(new XElement("Group",
                    new XAttribute("ID", g.ID), new XAttribute("Name", g.Name ?? ""), new XAttribute("GroupType", g.GroupType),
                    new XAttribute("Include", g.Include), new XAttribute("IsEditable", g.IsEditable), new XAttribute("IsPredefined", g.IsPredefined)));
            foreach (CustomEvent ev in CustomEvents)
                e.Add(new XElement("Event",
                    new XAttribute("ID", ev.ID), new XAttribute("GroupID", ev.GroupID), new XAttribute("BaseType", ev.BaseType),
                    new XAttribute("Name", ev.Name ?? "")));
            return e;
        }

        /// <summary>
        /// Takes the settings from a document file. Events of the same ID stay the same objects;
        /// without Group elements the groups and events are left as they are.
        /// </summary>
        internal void FromXml(XElement e)
        {
            DefaultCompoundPeriod = ComputeSettings.Read(e, "DefaultCompoundPeriod", DefaultCompoundPeriod);
            IsDefaultSecondEventDateSameAsFirst = (bool?)e.Attribute("IsDefaultSecondEventDateSameAsFirst") ?? IsDefaultSecondEventDateSameAsFirst;
            IsSeriesInfoAlwaysVisible = (bool?)e.Attribute("IsSeriesInfoAlwaysVisible") ?? IsSeriesInfoAlwaysVisible;
            if (!e.Elements("Group").Any())
                return;

            CashFlowSettings source = new CashFlowSettings(Workspace);
            foreach (XElement g in e.Elements("Group"))
                source.CustomEventGroups.Add(new CustomEventGroup(source, (int)g.Attribute("ID"), (string)g.Attribute("Name"),
                    ComputeSettings.Read(g, "GroupType", TVCustomGroupType.LoanPayment),
                    (bool)g.Attribute("Include"), (bool)g.Attribute("IsEditable"), (bool)g.Attribute("IsPredefined")));
            foreach (XElement ev in e.Elements("Event"))
                source.AddEvent(new CustomEvent((int)ev.Attribute("ID"), (int)ev.Attribute("GroupID"),
                    ComputeSettings.Read(ev, "BaseType", CustomEventBaseType.Positive), (string)ev.Attribute("Name")));
            int? defaultEvent = (int?)e.Attribute("DefaultEvent");
            source.DefaultEvent = defaultEvent.HasValue ? source.CustomEvents.GetEventByID(defaultEvent.Value) : null;
            CopyGroupsAndEvents(source, true);
        }

        #endregion

        #region Events of the groups

        /// <summary>
        /// A group ID this workspace never gave before, so a refresh or a load cannot mix groups up:
        /// the next one kept in TValue6.wks, or above every ID in the defaults and the live
        /// documents when that is higher.
        /// </summary>
        internal int NewGroupID()
        {
            return NewID("NextGroupID", Workspace.AllCashFlowSettings().Concat(new[] { this })
                .SelectMany(s => s.CustomEventGroups).Select(g => g.ID));
        }

        internal int NewEventID()
        {
            return NewID("NextEventID", Workspace.AllCashFlowSettings().Concat(new[] { this })
                .SelectMany(s => s.CustomEvents).Select(e => e.ID));
        }

        /// <summary>Gives the ID and keeps the next one in TValue6.wks at once, as a document may keep the ID in its file.</summary>
        private int NewID(string tag, IEnumerable<int> inUse)
        {
            int kept;
            int.TryParse(GetString(tag), out kept);
            int id = Math.Max(kept, inUse.DefaultIfEmpty(0).Max() + 1);
            SetTag(tag, id + 1);
            Workspace.WriteFile(false);
            return id;
        }

        /// <summary>Registers an event in CustomEvents and in its group's filtered list.</summary>
        internal void AddEvent(CustomEvent ev)
        {
            CustomEvents.Add(ev);
            CustomEventGroup group = CustomEventGroups.GetEventGroupByID(ev.GroupID);
            if (group == null)
                return;
            ev.GroupType = group.GroupType;
            if (ev.BaseType == CustomEventBaseType.Positive)
                group.FilteredPositiveCashFlowEvents.Add(ev);
            else if (ev.BaseType == CustomEventBaseType.Negative)
                group.FilteredNegativeCashFlowEvents.Add(ev);
        }

        internal void RemoveEvent(CustomEvent ev)
        {
            CustomEvents.Remove(ev);
            CustomEventGroup group = CustomEventGroups.GetEventGroupByID(ev.GroupID);
            if (group != null)
            {
                group.FilteredPositiveCashFlowEvents.Remove(ev);
                group.FilteredNegativeCashFlowEvents.Remove(ev);
            }
            if (DefaultEvent == ev)
                DefaultEvent = FirstUsableEvent();
        }

        /// <summary>A removed group takes its events along.</summary>
        internal void RemoveEventsOf(CustomEventGroup group)
        {
            foreach (CustomEvent ev in CustomEvents.Where(e => e.GroupID == group.ID).ToList())
                RemoveEvent(ev);
        }

        /// <summary>The first positive event of the first group besides group 0 (Loan in the factory settings).</summary>
        private CustomEvent FirstUsableEvent()
        {
            foreach (CustomEventGroup group in CustomEventGroups.Where(g => g.ID != 0))
                if (group.FilteredPositiveCashFlowEvents.Count > 0)
                    return group.FilteredPositiveCashFlowEvents[0];
            return CustomEvents.FirstOrDefault(e => e.GroupID != 0);
        }

        /// <summary>Brings every group's filtered lists in line with CustomEvents after a copy.</summary>
        private void SyncFilteredEvents()
        {
            foreach (CustomEventGroup group in CustomEventGroups)
            {
                foreach (CustomEvent ev in CustomEvents.Where(e => e.GroupID == group.ID))
                    ev.GroupType = group.GroupType;
                Sync(group.FilteredPositiveCashFlowEvents, CustomEvents.Where(e => e.GroupID == group.ID && e.BaseType == CustomEventBaseType.Positive));
                Sync(group.FilteredNegativeCashFlowEvents, CustomEvents.Where(e => e.GroupID == group.ID && e.BaseType == CustomEventBaseType.Negative));
            }
        }

        private static void Sync(ObservableCollection<CustomEvent> list, IEnumerable<CustomEvent> wanted)
        {
            List<CustomEvent> events = wanted.ToList();
            foreach (CustomEvent ev in list.Where(e => !events.Contains(e)).ToList())
                list.Remove(ev);
            foreach (CustomEvent ev in events.Where(e => !list.Contains(e)))
                list.Add(ev);
        }

        #endregion
    }

    public class CustomEventGroupCollection : ObservableCollection<CustomEventGroup>
    {
        private readonly CashFlowSettings settings;

        internal CustomEventGroupCollection(CashFlowSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>The group of this name, or null.</summary>
        public CustomEventGroup GetEventGroupByName(string name)
        {
            return this.FirstOrDefault(g => g.Name == name);
        }

        /// <summary>The group of this ID, or null.</summary>
        public CustomEventGroup GetEventGroupByID(int id)
        {
            return this.FirstOrDefault(g => g.ID == id);
        }

        /// <summary>A new group (no ID yet) gets a free ID and counts toward the limit; group 0 goes first.</summary>
        protected override void InsertItem(int index, CustomEventGroup item)
        {
            if (item.ID < 0)
            {
                if (this.Count(g => g.ID != 0) >= Global.MAX_CUST_EVT_GROUPS)
                    throw new InvalidOperationException(string.Format("No more than {0} event groups can be set up. [E 2001]", Global.MAX_CUST_EVT_GROUPS));
                item.ID = settings.NewGroupID();
            }
            item.Settings = settings;
            base.InsertItem(item.ID == 0 ? 0 : index, item);
        }

        protected override void RemoveItem(int index)
        {
            settings.RemoveEventsOf(this[index]);
            base.RemoveItem(index);
        }
    }

    public class CustomEventGroup : INotifyPropertyChanged
    {
        /// <summary>The most positive (or negative) events one group holds.</summary>
        internal const int MaxEventsPerKind = 10;

        private string name;
        private bool include;

        /// <summary>A group for doc's settings; it gets its ID when it is added to CustomEventGroups.</summary>
        public CustomEventGroup(ref TValueDocument doc, string name, TVCustomGroupType type, bool include, bool isEditable, bool isPredefined)
            : this(doc == null ? null : doc.CashFlowSettings, -1, name, type, include, isEditable, isPredefined)
        {
        }

        internal CustomEventGroup(CashFlowSettings settings, int id, string name, TVCustomGroupType type, bool include, bool isEditable, bool isPredefined)
        {
            Settings = settings;
            ID = id;
            this.name = name;
            GroupType = type;
            this.include = include;
            IsEditable = isEditable;
            IsPredefined = isPredefined;
            FilteredPositiveCashFlowEvents = new ObservableCollection<CustomEvent>();
            FilteredNegativeCashFlowEvents = new ObservableCollection<CustomEvent>();
        }

        internal CashFlowSettings Settings { get; set; }

        public int ID { get; internal set; }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        public TVCustomGroupType GroupType { get; private set; }

        /// <summary>True when the group's events are offered for new lines.</summary>
        public bool Include
        {
            get { return include; }
            set { include = value; OnPropertyChanged("Include"); }
        }

        /// <summary>True when the user may remove the group.</summary>
        public bool IsEditable { get; private set; }
        /// <summary>True for the built-in groups.</summary>
        internal bool IsPredefined { get; private set; }

        // Group 0 (the special events) takes no events; a group keeps at least one event of a kind
        // once it has one.
        public bool CanAddPositiveCashFlowEvent { get { return ID != 0 && FilteredPositiveCashFlowEvents.Count < MaxEventsPerKind; } }
        public bool CanAddNegativeCashFlowEvent { get { return ID != 0 && FilteredNegativeCashFlowEvents.Count < MaxEventsPerKind; } }
        public bool CanRemovePositiveCashFlowEvent { get { return ID != 0 && FilteredPositiveCashFlowEvents.Count > 1; } }
        public bool CanRemoveNegativeCashFlowEvent { get { return ID != 0 && FilteredNegativeCashFlowEvents.Count > 1; } }
        public ObservableCollection<CustomEvent> FilteredPositiveCashFlowEvents { get; private set; }
        public ObservableCollection<CustomEvent> FilteredNegativeCashFlowEvents { get; private set; }

        /// <summary>Adds an event to the group and to the settings' CustomEvents, with a default name.</summary>
        public CustomEvent AddPositiveCashFlowEvent()
        {
            return AddEvent(CustomEventBaseType.Positive, CanAddPositiveCashFlowEvent);
        }

        public CustomEvent AddNegativeCashFlowEvent()
        {
            return AddEvent(CustomEventBaseType.Negative, CanAddNegativeCashFlowEvent);
        }

        /// <summary>Removes the event from the group and from CustomEvents; the last event of its kind stays.</summary>
        public void RemovePositiveCashFlowEvent(CustomEvent ev)
        {
            RemoveEvent(ev, FilteredPositiveCashFlowEvents);
        }

        public void RemoveNegativeCashFlowEvent(CustomEvent ev)
        {
            RemoveEvent(ev, FilteredNegativeCashFlowEvents);
        }

        private CustomEvent AddEvent(CustomEventBaseType baseType, bool allowed)
        {
            if (!allowed)
                throw new InvalidOperationException(string.Format("The group \"{0}\" cannot take another event of this kind. [E 2001]", Name));

            int id = Settings.NewEventID();
            bool loans = GroupType == TVCustomGroupType.LoanPayment;
            string kind = baseType == CustomEventBaseType.Positive ? (loans ? "Loan" : "Deposit") : (loans ? "Payment" : "Withdrawal");
            CustomEvent ev = new CustomEvent(id, ID, baseType, kind + " " + id);
            Settings.AddEvent(ev);
            return ev;
        }

        private void RemoveEvent(CustomEvent ev, ObservableCollection<CustomEvent> list)
        {
            // OptionsVM removes every selected event in turn, so a rule breach is skipped, not thrown.
            if (list.Contains(ev) && list.Count > 1)
                Settings.RemoveEvent(ev);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class CustomEventCollection : ObservableCollection<CustomEvent>
    {
        internal CustomEventCollection()
        {
        }

        /// <summary>The event of this name, or null.</summary>
        public CustomEvent GetEventByName(string name)
        {
            return this.FirstOrDefault(e => e.Name == name);
        }

        /// <summary>The event of this ID, or null.</summary>
        public CustomEvent GetEventByID(int id)
        {
            return this.FirstOrDefault(e => e.ID == id);
        }
    }

    public class CustomEvent : INotifyPropertyChanged
    {
        private string name;

        internal CustomEvent(int id, int groupID, CustomEventBaseType baseType, string name)
        {
            ID = id;
            GroupID = groupID;
            BaseType = baseType;
            this.name = name;
        }

        public int ID { get; internal set; }
        public int GroupID { get; internal set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public CustomEventBaseType BaseType { get; internal set; }
        /// <summary>The type of the event's group (CommonValidation checks it).</summary>
        internal TVCustomGroupType GroupType { get; set; }

        public override string ToString() { return Name; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
