using System;
using System.Xml.Linq;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// A settings object whose defaults are kept as named tags in the workspace's TValue6.wks.
    /// </summary>
    /// <remarks>
    /// The tags are one store for the whole workspace, so any default object may delete any tag
    /// (ResetOptions deletes the cash-flow tags through DefaultComputeSettings).
    /// </remarks>
    public abstract class WorkspaceObject
    {
        internal WorkspaceObject(Workspace workspace)
        {
            Workspace = workspace;
        }

        internal Workspace Workspace { get; private set; }

        /// <summary>The text of a tag, or null when there is none.</summary>
        public string GetString(string key)
        {
            // The licence strings come from the licence alone, never from a line of the file.
            if (Licence.IsLicenceKey(key))
                return Licence.GetString(key);

            string value;
            return Workspace.Tags.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Removes a saved default, so that setting falls back to its factory value.</summary>
        public void DeleteWorkspaceObjectTag(string tag)
        {
            if (Workspace.Tags.Remove(tag))
                Workspace.ApplyTags();
        }

        /// <summary>Writes the tags to TValue6.wks, keeping the rest of the file as it stands.</summary>
        public void SaveWorkspaceSettings()
        {
            Workspace.WriteFile(false);
        }

        internal void SetTag(string key, object value)
        {
            Workspace.Tags[key] = value.ToString();
        }

        internal bool GetTag(string key, bool factory)
        {
            bool value;
            return bool.TryParse(GetString(key), out value) ? value : factory;
        }

        internal T GetTag<T>(string key, T factory) where T : struct
        {
            T value;
            string text = GetString(key);
            return text != null && Enum.TryParse(text, out value) && Enum.IsDefined(typeof(T), value) ? value : factory;
        }
    }

    public class ComputeSettings : WorkspaceObject
    {
        private TVComputeMethod computeMethod;
        private TVDateCountMethod dateCountMethod;
        private TVYearLength yearLength;
        private TVCanadianYearBasis canadianYearBasis;
        private TVCanadianOddDays canadianOddDays;
        private bool isWholeDollarOnly;

        /// <summary>A document's settings start as a copy of the workspace defaults; document null makes the defaults.</summary>
        internal ComputeSettings(Workspace workspace, TValueDocument document) : base(workspace)
        {
            Document = document;
            if (document == null)
                ApplyTags();
            else
                CopyFrom(workspace.DefaultComputeSettings);
        }

        /// <summary>The document these settings belong to; null for the workspace defaults.</summary>
        internal TValueDocument Document { get; private set; }

        public TVComputeMethod ComputeMethod
        {
            get { return computeMethod; }
            set { TVComputeMethod old = computeMethod; computeMethod = value; Changed(old, value, v => ComputeMethod = v); }
        }

        public TVDateCountMethod DateCountMethod
        {
            get { return dateCountMethod; }
            set { TVDateCountMethod old = dateCountMethod; dateCountMethod = value; Changed(old, value, v => DateCountMethod = v); }
        }

        public TVYearLength YearLength
        {
            get { return yearLength; }
            set { TVYearLength old = yearLength; yearLength = value; Changed(old, value, v => YearLength = v); }
        }

        public TVCanadianYearBasis CanadianYearBasis
        {
            get { return canadianYearBasis; }
            set { TVCanadianYearBasis old = canadianYearBasis; canadianYearBasis = value; Changed(old, value, v => CanadianYearBasis = v); }
        }

        public TVCanadianOddDays CanadianOddDays
        {
            get { return canadianOddDays; }
            set { TVCanadianOddDays old = canadianOddDays; canadianOddDays = value; Changed(old, value, v => CanadianOddDays = v); }
        }

        /// <summary>Results are rounded to whole dollars instead of cents.</summary>
        public bool IsWholeDollarOnly
        {
            get { return isWholeDollarOnly; }
            set { bool old = isWholeDollarOnly; isWholeDollarOnly = value; Changed(old, value, v => IsWholeDollarOnly = v); }
        }

        /// <summary>
        /// A document's setting changes its figures as the matrix's setters do: the document is
        /// changed and the edit is a step of its undo. The workspace defaults (no document) and a
        /// document still being made record nothing.
        /// </summary>
        private void Changed<T>(T old, T value, Action<T> set)
        {
            if (Document != null && Document.CashFlowMatrix != null && !Equals(old, value))
                Document.CashFlowMatrix.Changed(() => set(old), () => set(value), true);
        }

        /// <summary>Saves these settings as the workspace defaults.</summary>
        public void SaveSettingsAsDefault()
        {
            ComputeSettings defaults = Workspace.DefaultComputeSettings;
            if (defaults != this)
                defaults.CopyFrom(this);

            SetTag(ComputeSettingTags.ComputeMethod, ComputeMethod);
            SetTag(ComputeSettingTags.DateCountMethod, DateCountMethod);
            SetTag(ComputeSettingTags.YearLength, YearLength);
            SetTag(ComputeSettingTags.CanadianYearBasis, CanadianYearBasis);
            SetTag(ComputeSettingTags.CanadianOddDays, CanadianOddDays);
            SetTag(ComputeSettingTags.IsWholeDollarOnly, IsWholeDollarOnly);
            Workspace.WriteFile(false);
        }

        /// <summary>The saved defaults, or the factory values where none is saved.</summary>
        internal void ApplyTags()
        {
            ComputeMethod = GetTag(ComputeSettingTags.ComputeMethod, TVComputeMethod.Normal);
            DateCountMethod = GetTag(ComputeSettingTags.DateCountMethod, TVDateCountMethod.Normal);
            YearLength = GetTag(ComputeSettingTags.YearLength, TVYearLength.Y365);
            CanadianYearBasis = GetTag(ComputeSettingTags.CanadianYearBasis, TVCanadianYearBasis.CanadianSemiannualBasis);
            CanadianOddDays = GetTag(ComputeSettingTags.CanadianOddDays, TVCanadianOddDays.OddDayStraight);
            IsWholeDollarOnly = GetTag(ComputeSettingTags.IsWholeDollarOnly, false);
        }

        private void CopyFrom(ComputeSettings source)
        {
            ComputeMethod = source.ComputeMethod;
            DateCountMethod = source.DateCountMethod;
            YearLength = source.YearLength;
            CanadianYearBasis = source.CanadianYearBasis;
            CanadianOddDays = source.CanadianOddDays;
            IsWholeDollarOnly = source.IsWholeDollarOnly;
        }

        /// <summary>The settings as the document file keeps them.</summary>
        internal XElement ToXml()
        {
            return new XElement("ComputeSettings",
                new XAttribute("ComputeMethod", ComputeMethod),
                new XAttribute("DateCountMethod", DateCountMethod),
                new XAttribute("YearLength", YearLength),
                new XAttribute("CanadianYearBasis", CanadianYearBasis),
                new XAttribute("CanadianOddDays", CanadianOddDays),
                new XAttribute("IsWholeDollarOnly", IsWholeDollarOnly));
        }

        /// <summary>Takes the settings from a document file; an attribute that is missing leaves its setting as it is.</summary>
        internal void FromXml(XElement e)
        {
            ComputeMethod = Read(e, "ComputeMethod", ComputeMethod);
            DateCountMethod = Read(e, "DateCountMethod", DateCountMethod);
            YearLength = Read(e, "YearLength", YearLength);
            CanadianYearBasis = Read(e, "CanadianYearBasis", CanadianYearBasis);
            CanadianOddDays = Read(e, "CanadianOddDays", CanadianOddDays);
            IsWholeDollarOnly = (bool?)e.Attribute("IsWholeDollarOnly") ?? IsWholeDollarOnly;
        }

        internal static T Read<T>(XElement e, string name, T current) where T : struct
        {
            XAttribute attribute = e.Attribute(name);
            return attribute == null ? current : (T)Enum.Parse(typeof(T), attribute.Value);
        }
    }

    /// <summary>The report defaults. Only their tags are kept (ResetOptions deletes them).</summary>
    public class AmortizationScheduleSettings : WorkspaceObject
    {
        internal AmortizationScheduleSettings(Workspace workspace) : base(workspace)
        {
        }
    }
}
