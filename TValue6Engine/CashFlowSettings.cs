using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// A document's (or the workspace's default) event groups, events and cash-flow defaults.
    /// </summary>
    public class CashFlowSettings : WorkspaceObject
    {
        internal CashFlowSettings(Workspace workspace, TValueDocument document) : base(workspace)
        {
            throw new NotImplementedException();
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

        public void SaveSettingsAsDefault(CashFlowSettingsSave what)
        {
            throw new NotImplementedException();
        }

        public CustomEventGroup AddNewCustomEventGroup(string name, TVCustomGroupType type, bool include, bool isEditable)
        {
            throw new NotImplementedException();
        }

        public void RemoveCustomEventGroup(CustomEventGroup group)
        {
            throw new NotImplementedException();
        }

        /// <summary>Restores the built-in groups, events and defaults.</summary>
        public void ResetToFactoryDefault()
        {
            throw new NotImplementedException();
        }
    }

    public class CustomEventGroupCollection : ObservableCollection<CustomEventGroup>
    {
        /// <summary>The group of this name, or null.</summary>
        public CustomEventGroup GetEventGroupByName(string name)
        {
            throw new NotImplementedException();
        }

        public CustomEventGroup GetEventGroupByID(int id)
        {
            throw new NotImplementedException();
        }
    }

    public class CustomEventGroup : INotifyPropertyChanged
    {
        public CustomEventGroup(ref TValueDocument doc, string name, TVCustomGroupType type, bool include, bool isEditable, bool isPredefined)
        {
            throw new NotImplementedException();
        }

        public int ID { get; internal set; }
        public string Name { get; set; }
        public TVCustomGroupType GroupType { get; private set; }
        /// <summary>True when the group's events are offered for new lines.</summary>
        public bool Include { get; set; }
        /// <summary>True when the user may remove the group.</summary>
        public bool IsEditable { get; private set; }
        public bool CanAddPositiveCashFlowEvent { get { throw new NotImplementedException(); } }
        public bool CanAddNegativeCashFlowEvent { get { throw new NotImplementedException(); } }
        public bool CanRemovePositiveCashFlowEvent { get { throw new NotImplementedException(); } }
        public bool CanRemoveNegativeCashFlowEvent { get { throw new NotImplementedException(); } }
        public ObservableCollection<CustomEvent> FilteredPositiveCashFlowEvents { get; private set; }
        public ObservableCollection<CustomEvent> FilteredNegativeCashFlowEvents { get; private set; }

        public CustomEvent AddPositiveCashFlowEvent()
        {
            throw new NotImplementedException();
        }

        public CustomEvent AddNegativeCashFlowEvent()
        {
            throw new NotImplementedException();
        }

        public void RemovePositiveCashFlowEvent(CustomEvent ev)
        {
            throw new NotImplementedException();
        }

        public void RemoveNegativeCashFlowEvent(CustomEvent ev)
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class CustomEventCollection : ObservableCollection<CustomEvent>
    {
        /// <summary>The event of this name, or null.</summary>
        public CustomEvent GetEventByName(string name)
        {
            throw new NotImplementedException();
        }

        public CustomEvent GetEventByID(int id)
        {
            throw new NotImplementedException();
        }
    }

    public class CustomEvent : INotifyPropertyChanged
    {
        public int ID { get; internal set; }
        public int GroupID { get; internal set; }
        public string Name { get; set; }
        public CustomEventBaseType BaseType { get; internal set; }

        public override string ToString() { return Name; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
