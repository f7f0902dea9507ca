using System;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// A settings object whose defaults are kept as named tags in the workspace's TValue6.wks.
    /// </summary>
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
            throw new NotImplementedException();
        }

        /// <summary>Removes a saved default, so that setting falls back to its factory value.</summary>
        public void DeleteWorkspaceObjectTag(string tag)
        {
            throw new NotImplementedException();
        }

        /// <summary>Writes the tags to TValue6.wks, keeping the rest of the file as it stands.</summary>
        public void SaveWorkspaceSettings()
        {
            throw new NotImplementedException();
        }
    }

    public class ComputeSettings : WorkspaceObject
    {
        /// <summary>A document's settings start as a copy of the workspace defaults; document null makes the defaults.</summary>
        internal ComputeSettings(Workspace workspace, TValueDocument document) : base(workspace)
        {
            throw new NotImplementedException();
        }

        public TVComputeMethod ComputeMethod { get; set; }
        public TVDateCountMethod DateCountMethod { get; set; }
        public TVYearLength YearLength { get; set; }
        public TVCanadianYearBasis CanadianYearBasis { get; set; }
        public TVCanadianOddDays CanadianOddDays { get; set; }
        /// <summary>Results are rounded to whole dollars instead of cents.</summary>
        public bool IsWholeDollarOnly { get; set; }

        /// <summary>Saves these settings as the workspace defaults.</summary>
        public void SaveSettingsAsDefault()
        {
            throw new NotImplementedException();
        }
    }

    public class AmortizationScheduleSettings : WorkspaceObject
    {
        internal AmortizationScheduleSettings(Workspace workspace) : base(workspace)
        {
        }
    }
}
