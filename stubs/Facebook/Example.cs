// Stand-in for the Facebook SDK's example app base classes (Facebook.Unity.Example): the menus in src derive from
// MenuBase. The engine stand-in has no immediate-mode GUI, so OnGUI is never called and Button is never pressed.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }
    }

    public class ConsoleBase : MonoBehaviour
    {
        protected string Status { get; set; } = "Ready";
        protected string LastResponse { get; set; } = string.Empty;

        /// <summary>An IMGUI button; nothing draws or clicks one in the stand-in, so it is never pressed.</summary>
        protected bool Button(string label)
        {
            return false;
        }
    }

    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected void OnGUI()
        {
            GetGui();
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) { LastResponse = string.Empty; return; }
            if (!string.IsNullOrEmpty(result.Error)) { Status = "Error"; LastResponse = result.Error; }
            else if (result.Cancelled) { Status = "Cancelled"; LastResponse = result.RawResult; }
            else { Status = "Success"; LastResponse = result.RawResult; }
            LogView.AddLog(result.ToString());
        }
    }

    public class LogView : ConsoleBase
    {
        static readonly List<string> s_lines = new List<string>();

        /// <summary>Lines added since the last Engine.Reset (stand-in record).</summary>
        public static IReadOnlyList<string> Lines { get { return s_lines; } }

        static LogView()
        {
            Engine.Resetting += () => s_lines.Clear();
        }

        public static void AddLog(string log)
        {
            s_lines.Insert(0, log);
            Debug.Log(log);
        }
    }
}
