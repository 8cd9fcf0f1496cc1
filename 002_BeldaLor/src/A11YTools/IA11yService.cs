/*
 * Declares the accessibility calls that platform code implements: announcements, focus,
 * control-type hints and clickability. ControlType has two values, and Default is 0.
 */
using BeldaLor.A11YTools;
using System;
using Xamarin.Forms;

namespace BeldaLor.A11YTools
{
    public interface IA11yService
    {
        void SetAnnouncement(string text);
        void SetFocus(VisualElement element);
        void SetControlType(VisualElement element, ControlType controlType);
        void SetIsClickable(VisualElement element, bool isClickable, Action clickActionThatOnlyRunsOnAndroid);
    }

    public enum ControlType
    {
        Default,
        Button
    }
}
