// Stand-in for the maker's NativeShare (DCCommons); a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DCCommons
{
    /// <summary>
    /// The device share sheet: prints what would be shared, records it in Shared, and reports
    /// the share as done.
    /// </summary>
    public static class NativeShare
    {
        public enum SharingResult
        {
            Success,
            Cancel,
            Fail,
            Unknown
        }

        public static event Action<SharingResult> OnShareCompleted;

        public static readonly List<string> Shared = new List<string>();

        public static void ShareText(string text, string subject)
        {
            Debug.Log("NativeShare: sharing \"" + text + "\"" + (string.IsNullOrEmpty(subject) ? "" : " with subject \"" + subject + "\""));
            Shared.Add(text);
            OnShareCompleted?.Invoke(SharingResult.Success);
        }
    }
}
