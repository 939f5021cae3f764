// Stand-in for the EPiServer CMS host (not the real product): EPiServer.DataAccess.
using System;

namespace EPiServer.DataAccess
{
    /// <summary>What a save does: one action (ActionMask bits) plus option flags.</summary>
    [Flags]
    public enum SaveAction
    {
        Default = 0,
        Save = 1,
        CheckIn = 2,
        Publish = 3,
        Reject = 4,
        CheckOut = 5,
        Schedule = 6,
        RequestApproval = 7,
        ActionMask = 0xFF,
        ForceNewVersion = 0x100,
        ForceCurrentVersion = 0x200,
        SkipValidation = 0x400,
        SkipSetCommonDraft = 0x800
    }
}
